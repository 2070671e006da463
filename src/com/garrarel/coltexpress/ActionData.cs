/*
 * Describes one played or planned action: its owner, action type, card id and chosen targets
 * (position, characters, loot). FillFromAIActionData fills it from an AI decision and sets IsSetup
 * by checking whether the action's required target is present. ReadBinary and WriteBinary move a
 * fixed subset of fields in the same order; target controllers, the amulet and step flags and
 * SpiritCardToDraw are not serialized.
 */
using System;
using System.Collections.Generic;
using com.garrarel.coltexpress.templates.AI.Condition;
using OptimizedSerialization;
using System.IO;

namespace com.garrarel.coltexpress
{
	public class ActionData : IOptzSerializable
	{
		public string CardID;
		public ECharacter Owner = ECharacter.None;
		public EActionType ActionType;
		public bool WasPlayedFaceDown;
		public CharacterPosition OwnerStartingPosition;

		public bool IsSetup;

		public CharacterPosition TargetPosition;
		public List<ECharacter> TargetCharacters = new List<ECharacter>();
		public List<BaseController> TargetControllers = new List<BaseController>();
		public CharacterPosition TargetCharacterPosition;
		public ELootType TargetLoot = ELootType.None;
		public bool GiveAmulet;
		public bool LastActionInStep;
		public bool IsLastCardCharacterStep;

		//spirit card
		public ActionData SpiritCardToDraw = null;

		/// <summary>
		/// Copies only the owner, the action type and the last-step flag. The copy gets an empty
		/// CardID and no targets, so CardManager.GetCard returns null for it.
		/// </summary>
		public ActionData(ActionData data)
		{
			Owner = data.Owner;
			ActionType = data.ActionType;
			CardID = String.Empty;
			IsLastCardCharacterStep = data.IsLastCardCharacterStep;
		}

		public ActionData()
		{
			CardID = String.Empty;
		}

		public ActionData( ECharacter owner, AIActionData data )
		{
			Owner = owner;
			FillFromAIActionData( data );
		}

		public void ResetData()
		{
			Owner = ECharacter.None;
			ActionType = EActionType.None;

			TargetLoot = ELootType.None;
			TargetPosition = null;
			TargetCharacters.Clear();
			TargetCharacterPosition = null;
		}

		/// <summary>
		/// A negative wagonIndex in the AI data means no target and yields null; otherwise the
		/// position is built with depth Back. Deputy entries are skipped. Every other character is
		/// added along with its controller, which is looked up in Game.Instance.Logic.Desperados.
		/// </summary>
		public void FillFromAIActionData( AIActionData data )
		{
			ActionType = (EActionType) data.actionType;
			TargetLoot = (ELootType) data.targetLoot;
			TargetPosition = data.targetPosition.wagonIndex < 0 ? null : new CharacterPosition( data.targetPosition.wagonIndex, (EWagonHeightLayer) data.targetPosition.wagonHeight, EWagonDepthLayer.Back );
			TargetCharacterPosition = data.targetCharacterPosition.wagonIndex < 0 ? null : new CharacterPosition( data.targetCharacterPosition.wagonIndex, (EWagonHeightLayer) data.targetCharacterPosition.wagonHeight, EWagonDepthLayer.Back );

			TargetCharacters.Clear();
			for( int i = 0; i < data.targetCharacter.Count; i++ )
			{
				ECharacter character = (ECharacter)data.targetCharacter[ i ];
				if( character == ECharacter.Deputy )
				{
					continue;
				}
				TargetCharacters.Add( character );
				TargetControllers.Add( Game.Instance.Logic.Desperados[ character ] );
			}

			IsSetup = TargetIsSet();
		}

		/// <summary>
		/// Decides, per action type, whether the needed target exists. Loot needs a loot type, the
		/// movement types need a position, and Shoot needs a first target that is not None. Punch
		/// needs that plus a target character position, and Climb and DrawCards need nothing. For
		/// example, Punch with targets [None] is not set. Other types log a warning and count as
		/// not set.
		/// </summary>
		private bool TargetIsSet()
		{
			switch( ActionType )
			{
				case EActionType.Loot:
					return TargetLoot != ELootType.None;
				case EActionType.Move:
				case EActionType.MoveSheriff:
				case EActionType.RideHorse:
					return TargetPosition != null;
				case EActionType.Shoot:
					return TargetCharacters.Count > 0 && TargetCharacters[ 0 ] != ECharacter.None;
				case EActionType.Punch:
					return TargetCharacters.Count > 0 && TargetCharacters[ 0 ] != ECharacter.None && TargetCharacterPosition != null;
				case EActionType.Climb:
				case EActionType.DrawCards:
					return true;
				default:
					Debug.LogWarning( "TargetIsSet - Unknown action type. Cannot determine if target is set" );
					return false;
			}
		}
		/// <summary>
		/// Reads in exactly the order WriteBinary writes, with CardID near the end after the loot;
		/// aVersion is ignored.
		/// </summary>
		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			SerializationUtil.ReadEnum<ECharacter>(aInput, out Owner);
			SerializationUtil.ReadEnum<EActionType>(aInput, out ActionType);
			SerializationUtil.ReadClassSafe<CharacterPosition>(aInput, out OwnerStartingPosition);

			OptzSerializer<bool>.Read(aInput, out IsSetup);

			SerializationUtil.ReadClassSafe<CharacterPosition>(aInput, out TargetPosition);
			SerializationUtil.ReadEnumList<ECharacter>(aInput, out TargetCharacters);
			SerializationUtil.ReadClassSafe<CharacterPosition>(aInput, out TargetCharacterPosition);
			SerializationUtil.ReadEnum<ELootType>(aInput, out TargetLoot);

			OptzSerializer<string>.Read(aInput, out CardID);
			OptzSerializer<bool>.Read(aInput, out WasPlayedFaceDown);

			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			SerializationUtil.WriteEnum<ECharacter>(aOutput, Owner);
			SerializationUtil.WriteEnum<EActionType>(aOutput, ActionType);
			SerializationUtil.WriteClassSafe<CharacterPosition>(aOutput, OwnerStartingPosition);

			OptzSerializer<bool>.Write(aOutput, IsSetup );

			SerializationUtil.WriteClassSafe<CharacterPosition>(aOutput, TargetPosition);
			SerializationUtil.WriteEnumList<ECharacter>(aOutput, TargetCharacters);
			SerializationUtil.WriteClassSafe<CharacterPosition>(aOutput, TargetCharacterPosition);
			SerializationUtil.WriteEnum<ELootType>(aOutput, TargetLoot);

			OptzSerializer<string>.Write(aOutput, CardID);
			OptzSerializer<bool>.Write(aOutput, WasPlayedFaceDown);
		}

		public int CurVersion
		{
			get { return 1; }
		}
	}
}
