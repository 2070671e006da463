using System;
using System.Collections.Generic;
using System.IO;
using BelmeZa;
using OptimizedSerialization;
using com.garrarel.coltexpress.templates.Loot;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// One piece of loot: its type, its value in dollars and the floor it lies on (the floor is
	/// kept while a character carries it).
	/// </summary>
	[Serializable]
	public class LootData : IOptzSerializable
	{
		private static int s_LastLootID = 0;

		/// <summary>
		/// Tells loots apart in the logs; a copy keeps the id of its original.
		/// </summary>
		public int LootID;
		public ELootType LootType;
		public int LootValue;
		public EWagonHeightLayer Location;

		public LootData()
		{
			LootID = ++s_LastLootID;
		}

		/// <summary>
		/// The value is drawn among the loot templates of that type; a type without template is
		/// worth nothing.
		/// </summary>
		public LootData(ELootType aLootType, EWagonHeightLayer aLocation) : this()
		{
			LootType = aLootType;
			Location = aLocation;
			List<TLoot> lTemplates = MonoSingleton<TemplateManager>.Instance.GetTemplateListByType<TLoot>().FindAll(t => t.lootType == (int)aLootType);
			if (lTemplates.Count > 0)
			{
				LootValue = lTemplates[RandomUtils.NextInt(0, lTemplates.Count)].value;
			}
		}

		public LootData(ELootType aLootType, int aLootValue, EWagonHeightLayer aLocation) : this()
		{
			LootType = aLootType;
			LootValue = aLootValue;
			Location = aLocation;
		}

		/// <summary>
		/// Ranks loot types the way the AI values them; a type is more interesting only when it
		/// ranks strictly higher, so nothing beats itself and None beats nothing.
		/// </summary>
		public static bool IsMoreInterestingThan(ELootType aLoot, ELootType aOther)
		{
			return GetInterest(aLoot) > GetInterest(aOther);
		}

		private static int GetInterest(ELootType aLoot)
		{
			switch (aLoot)
			{
				case ELootType.Briefcase:
				case ELootType.DocStoryBriefcase:
					return 1000;
				case ELootType.Amulet: return 750;
				case ELootType.Gem: return 500;
				case ELootType.Pouch: return 300;
				case ELootType.VolleyGun: return 200;
				case ELootType.OldWhiskey:
				case ELootType.Whiskey:
					return 100;
				case ELootType.Dynamite: return 50;
				default: return 0;
			}
		}

		#region IOptzSerializable

		public IOptzSerializable ReadBinary(BinaryReader aInput, int aVersion)
		{
			OptzSerializer<int>.Read(aInput, out LootID);
			SerializationUtil.ReadEnum(aInput, out LootType);
			OptzSerializer<int>.Read(aInput, out LootValue);
			SerializationUtil.ReadEnum(aInput, out Location);
			return this;
		}

		public void WriteBinary(BinaryWriter aOutput)
		{
			OptzSerializer<int>.Write(aOutput, LootID);
			SerializationUtil.WriteEnum(aOutput, LootType);
			OptzSerializer<int>.Write(aOutput, LootValue);
			SerializationUtil.WriteEnum(aOutput, Location);
		}

		public int CurVersion
		{
			get { return 1; }
		}

		#endregion
	}
}
