/*
 * Keeps an AI snapshot of the game. CopyActualGameState fills it from the live Game.Instance
 * logic: the marshal, loot in each wagon, loot held by each character, positions, bullets fired
 * and burning wagons. Copy deep-copies another snapshot so that a branch can be changed without
 * touching its parent. Probability is this branch's chance, and SetCombinedProbability multiplies
 * it into the parent's running product. GetLeadingCharacters and IsOnEndWagon then read the
 * snapshot. Copy needs every collection of its source to be non-null, so the source should first
 * be filled by CopyActualGameState or Copy.
 */
using com.garrarel.coltexpress;
using BelmeZa;
using BelmeZa.CommonInterface;
using System;
using System.Collections.Generic;
using System.Linq;


public class AIGameState
{
	public float Probability;
	public float CombinedProbability;

	public Dictionary<int, List<LootAndLayer>> LootsPositionOnTrain;
	public Dictionary<ECharacter, List<ELootType>> LootsByCharacters;
	public Dictionary<ECharacter, int> BulletShotByCharacter;
	public Dictionary<ECharacter, CharacterPosition> CharacterPositions;

	public CharacterPosition MarshallPos;
	public ECharacter Owner;

	public List<int> WagonOnFire;

	public AIGameState() { }

	/// <summary>
	/// When the parent's combined value is zero or less, the parent's own Probability is used
	/// instead. For example, a parent combined value of 0.5 and a Probability of 0.4 give 0.2, and
	/// so do a parent combined value of 0, a parent Probability of 0.5 and a Probability of 0.4.
	/// </summary>
	public void SetCombinedProbability(AIGameState state)
	{
		if (state.CombinedProbability > 0)
		{
			CombinedProbability = state.CombinedProbability * Probability;
		}

		else 
		{
			CombinedProbability = state.Probability * Probability;
		}
	}

	public void Copy(AIGameState state)
	{
		Owner = state.Owner;
		Probability = state.Probability;
		CombinedProbability = state.CombinedProbability;

		// This uses the list overload of CloneDic, so each wagon gets a new list of cloned
		// LootAndLayer entries.
		LootsPositionOnTrain = CloneDic(state.LootsPositionOnTrain);
		// Each list is copied so that loot changes in one snapshot don't reach the other, and a
		// null list stays null.
		LootsByCharacters = state.LootsByCharacters.ToDictionary(kv => kv.Key, kv => kv.Value == null ? null : new List<ELootType>(kv.Value));
		CharacterPositions = CloneDic(state.CharacterPositions);
		BulletShotByCharacter = new Dictionary<ECharacter, int>(state.BulletShotByCharacter);

		MarshallPos = state.MarshallPos == null ? null : (CharacterPosition)state.MarshallPos.Clone();
		WagonOnFire = new List<int>(state.WagonOnFire);
	}

	public void CopyActualGameState(ECharacter aOwner)
	{
		Owner = aOwner;

		MarshallPos = Game.Instance.Logic.Marshal != null ? (CharacterPosition)Game.Instance.Logic.Marshal.Position.Clone() : null;

		// A live snapshot is certain, so children multiply their own Probability into 1.
		Probability = 1;
		CombinedProbability = 1;

		LootsPositionOnTrain = CopyGameWagonLootData();
		LootsByCharacters = CopyGameCharactersLoots();
		CharacterPositions = CopyGameDesperadosPositions();
		BulletShotByCharacter = CopyGameBulletShotByCharacter();
		WagonOnFire = GetGameWagonsOnFire();
	}

	private List<int> GetGameWagonsOnFire()
	{
		List<int> wagonOnFire = new List<int>();
		List<Wagon> wagons = Game.Instance.Logic.Train.Wagons;

		for (int i = 0; i < wagons.Count; i++)
		{
			if (wagons[i].IsOnFire)
			{
				// Wagons are stored by index, the same numbering as the keys of
				// LootsPositionOnTrain.
				wagonOnFire.Add(i);
			}
		}

		return wagonOnFire;
	}

	private Dictionary<ECharacter, int> CopyGameBulletShotByCharacter()
	{
		List<PlayerEntity> players = Game.Instance.Logic.AllPlayers;
		Dictionary<ECharacter, int> bulletFiredByCharacter = new Dictionary<ECharacter, int>();

		for (int i = 0; i < players.Count; i++)
		{
			// The indexer overwrites, so if a character appears twice, the last player's count is
			// kept.
			bulletFiredByCharacter[players[i].Controller.Character] = players[i].Data.BulletsFired;
		}

		return bulletFiredByCharacter;
	}

	private Dictionary<int, List<LootAndLayer>> CopyGameWagonLootData()
	{
		Dictionary<int, List<LootAndLayer>> wagonLootsCount = new Dictionary<int, List<LootAndLayer>>(Game.Instance.Logic.Train.Wagons.Count);

		for (int w = 0; w < Game.Instance.Logic.Train.Wagons.Count; w++)
		{
			List<LootData> loots = Game.Instance.Logic.Train.Wagons[w].Data.Loots;
			List<LootAndLayer> wagonLootData = new List<LootAndLayer>(loots.Count);

			for (int l = 0; l < loots.Count; l++)
			{
				wagonLootData.Add(new LootAndLayer(loots[l].LootType, loots[l].Location) );
			}

			// Keys run from 0 to Count - 1, following the order of the train's wagons.
			wagonLootsCount.Add(w, wagonLootData);
		}

		return wagonLootsCount;
	} 

	private Dictionary<ECharacter, List<ELootType>> CopyGameCharactersLoots()
	{
		Dictionary<ECharacter, List<ELootType>> characterLoots = new Dictionary<ECharacter, List<ELootType>>();

		foreach (var desperado in Game.Instance.Logic.Desperados)
		{
			// Add throws if two desperados share the same Character.
			characterLoots.Add(desperado.Value.Character, desperado.Value.Player.Data.Loots.Select(l => l.LootType).ToList());
		}

		return characterLoots;
	}

	private Dictionary<ECharacter, CharacterPosition> CopyGameDesperadosPositions()
	{
		Dictionary<ECharacter, CharacterPosition> desperadosPositions = new Dictionary<ECharacter, CharacterPosition>(Game.Instance.Logic.Desperados.Count);
			
		foreach (var desperado in Game.Instance.Logic.Desperados)
		{
			desperadosPositions.Add(desperado.Value.Character, desperado.Value.Position == null ? null : (CharacterPosition)desperado.Value.Position.Clone()); 
		}

		return desperadosPositions;
	}

	public List<ECharacter> GetLeadingCharacters()
	{
		// Characters tied for the most bullets fired get 1000 added to their loot score, and every
		// character holding the top score is returned. For example, A with a Gem and the most
		// bullets scores 1500 while B with a Briefcase scores 1000, so only A leads. If nobody has
		// fired, the maximum is 0 and everyone gets the bonus.
		int maxBullets = 0;

		foreach (var bulletsShot in BulletShotByCharacter)
		{
			if (bulletsShot.Value > maxBullets)
			{
				maxBullets = bulletsShot.Value;
			}
		}

		List<ECharacter> leadingCharacters = new List<ECharacter> ();
		int maxLootValue = 0;

		foreach (var characterLoots in LootsByCharacters)
		{
			// A character with no bullet entry can't be scored, so it is skipped.
			if (!BulletShotByCharacter.ContainsKey(characterLoots.Key))
			{
				continue;
			}

			int lootScore = ApproximateLootValue(characterLoots.Value);

			if (BulletShotByCharacter[characterLoots.Key] == maxBullets)
			{
				lootScore += 1000;
			}


			// maxLootValue starts at 0, so characters scoring 0 are still added while nobody has
			// scored higher.
			if (lootScore == maxLootValue)
			{				
				leadingCharacters.Add(characterLoots.Key);
			}

			else if ( lootScore > maxLootValue)
			{
				leadingCharacters.Clear();
				leadingCharacters.Add(characterLoots.Key);
				maxLootValue = lootScore;
			}
		}

		return leadingCharacters;
	}

	private int ApproximateLootValue(List<ELootType> loots)
	{
		int lootValue = 0;

		for (int l = 0; l < loots.Count; l++)
		{
			// Loot types other than the four listed add nothing.
			switch (loots[l])
			{
				case ELootType.Briefcase:	lootValue += 1000; break;
				case ELootType.Gem:			lootValue += 500; break;
				case ELootType.Pouch:		lootValue += 300; break;
				case ELootType.Amulet:	    lootValue += 750; break;
			}
		}

		return lootValue; 
	}

	public bool IsOnEndWagon(ECharacter character)
	{
		// The indexer throws KeyNotFoundException for a character that is not in
		// CharacterPositions.
		CharacterPosition position = CharacterPositions[character];

		if (position == null)
		{
			// character is not on train. Not an end wagon 
			return false;
		}
		// The wagon count comes from the live train, not from the snapshot.
		return position.WagonIndex == 0 || position.WagonIndex == Game.Instance.Logic.Train.Wagons.Count - 1;
	}

	/// <summary>
	/// Each value is cloned through ICloneable, and a null value stays null.
	/// </summary>
	private Dictionary<TKey, TValue> CloneDic<TValue, TKey>(Dictionary<TKey, TValue> dic) where TValue : class, ICloneable
	{
		Dictionary<TKey, TValue> clone = new Dictionary<TKey, TValue>(dic.Count);

		foreach (var key in dic)
		{
			TValue value = key.Value == null ? null : (TValue)key.Value.Clone();
			clone.Add(key.Key, value);
		}

		return clone;
	}

	/// <summary>
	/// Each list gets a new list of cloned elements, so the lists and their elements must be
	/// non-null.
	/// </summary>
	private Dictionary<TKey, List<TValue>> CloneDic<TValue, TKey>(Dictionary<TKey, List<TValue>> dic) where TValue : ICloneable
	{
		Dictionary<TKey, List<TValue>> clone = new Dictionary<TKey, List<TValue>>(dic.Count);

		foreach (var pair in dic)
		{
			List<TValue> list = pair.Value;
			List<TValue> clonedList = new List<TValue>(list.Count);

			for (int i = 0; i < list.Count; i++)
			{
				clonedList.Add((TValue)list[i].Clone());
			}

			clone.Add(pair.Key, clonedList);
		}

		return clone;
	}

	// NEED STRUCT FOR GC REASON
	public struct LootAndLayer : ICloneable
	{
		public ELootType Loot;
		public EWagonHeightLayer Floor;

		public LootAndLayer(ELootType loot, EWagonHeightLayer floor)
		{
			this.Loot = loot;
			this.Floor = floor;
		}

		public object Clone()
		{
			// Clone returns a boxed copy, which CloneDic casts back to the struct.
			return new LootAndLayer(this.Loot, this.Floor);
		}
	}
}
