/*
 * Holds one player's game state and copies it to and from a binary stream. The parameterless
 * constructor only creates an empty hand, deck, discard and loot list, which ReadBinary then
 * fills. The four-argument constructor also sets the character and limits and starts with full
 * bullets. CreateDeck asks the card manager for every card and installs a new Deck object.
 * ReadBinary reads fields back in the order WriteBinary wrote them, so the two lists must change
 * together.
 */
using System.Collections.Generic;
using System.IO;
using BelmeZa;
using OptimizedSerialization;
using com.garrarel.coltexpress.templates.Card;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The saved state of one player: character, cards, loot, bullets and the counters the
	/// results read.
	/// </summary>
	public class PlayerData : IOptzSerializable
	{
		public ECharacter Character;
		public int MaxBullet;
		public int BulletsLeft;
		public int MaxCardInHand;
		public bool HasBestShotAward;
		public bool PlayCardFaceDown;
		public int NumberOfTimeShot;
		public int NumbTimesHitByFlames;
		public int NumbTimesGatlinUsed;
		public CharacterPosition StartingPosition;
		public List<LootData> Loots;

		public Hand Hand { get; private set; }
		public Deck Deck { get; private set; }
		public Deck Discard { get; private set; }

		/// <summary>
		/// Creates the containers up front, so ReadBinary has a hand and decks to read into and the
		/// loot checks have a list to search.
		/// </summary>
		public PlayerData()
		{
			Hand = new Hand();
			Deck = new Deck();
			Discard = new Deck();
			Loots = new List<LootData>();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the containers exist before the fields
		/// are set.
		/// </summary>
		public PlayerData(ECharacter aCharacter, int aMaxBullet, int aMaxCardInHand, CharacterPosition aPosition) : this()
		{
			Character = aCharacter;
			MaxBullet = aMaxBullet;
			BulletsLeft = aMaxBullet;
			MaxCardInHand = aMaxCardInHand;
			StartingPosition = aPosition;
		}

		/// <summary>
		/// Derived, not stored: with 6 max and 4 left this gives 2.
		/// </summary>
		public int BulletsFired { get { return MaxBullet - BulletsLeft; } }

		/// <summary>
		/// One loot of the type is enough; duplicates change nothing.
		/// </summary>
		public bool HasAmulet { get { return Loots.Exists(x => x.LootType == ELootType.Amulet); } }

		public bool HasVolleyGun { get { return Loots.Exists(x => x.LootType == ELootType.VolleyGun); } }

		/// <summary>
		/// Replaces the deck with new cards of this character, as many of each type as the
		/// template lists.
		/// </summary>
		public void CreateDeck(TDeck aDeckTemplate)
		{
			List<ActionData> lCards = new List<ActionData>();
			// Each template entry gives a card type and a quantity. For example, entries of 3 and
			// 1 make a four-card deck, and a quantity of zero or less adds nothing.
			foreach (CardAmount lAmount in aDeckTemplate.cards)
			{
				for (int i = 0; i < lAmount.quantity; i++)
				{
					lCards.Add(MonoSingleton<CardManager>.Instance.CreateActionCard(Character, (EActionType)lAmount.cardType));
				}
			}
			// A new Deck object replaces the old one, so code still holding the previous Deck
			// keeps the old cards.
			Deck = new Deck(lCards);
		}

		#region IOptzSerializable
		/// <summary>
		/// Reads into the existing hand and decks, so objects holding them stay in step.
		/// </summary>
		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			SerializationUtil.ReadEnum(aInput, out Character);
			OptzSerializer<int>.Read(aInput, out MaxBullet);
			OptzSerializer<int>.Read(aInput, out BulletsLeft);
			OptzSerializer<int>.Read(aInput, out MaxCardInHand);
			OptzSerializer<bool>.Read(aInput, out HasBestShotAward);
			OptzSerializer<bool>.Read(aInput, out PlayCardFaceDown);
			OptzSerializer<int>.Read(aInput, out NumberOfTimeShot);
			OptzSerializer<int>.Read(aInput, out NumbTimesHitByFlames);
			OptzSerializer<int>.Read(aInput, out NumbTimesGatlinUsed);
			// Loots is passed by ref, so the reader may replace the list object, unlike the hand
			// and decks below.
			OptzSerializerClass<List<LootData>, LootData>.Read(aInput, ref Loots);
			Hand.ReadBinary(aInput, aVersion);
			Deck.ReadBinary(aInput, aVersion);
			Discard.ReadBinary(aInput, aVersion);
			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			SerializationUtil.WriteEnum(aOutput, Character);
			OptzSerializer<int>.Write(aOutput, MaxBullet);
			OptzSerializer<int>.Write(aOutput, BulletsLeft);
			OptzSerializer<int>.Write(aOutput, MaxCardInHand);
			OptzSerializer<bool>.Write(aOutput, HasBestShotAward);
			OptzSerializer<bool>.Write(aOutput, PlayCardFaceDown);
			OptzSerializer<int>.Write(aOutput, NumberOfTimeShot);
			OptzSerializer<int>.Write(aOutput, NumbTimesHitByFlames);
			OptzSerializer<int>.Write(aOutput, NumbTimesGatlinUsed);
			OptzSerializerClass<List<LootData>, LootData>.Write(aOutput, Loots);
			Hand.WriteBinary(aOutput);
			Deck.WriteBinary(aOutput);
			Discard.WriteBinary(aOutput);
		}

		public int CurVersion
		{
			// ReadBinary passes the version it is given on to the hand and decks without checking
			// it itself.
			get { return 1; }
		}
		#endregion
	}
}
