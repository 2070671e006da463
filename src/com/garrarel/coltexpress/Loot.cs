using BelmeZa;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// The scene object of one piece of loot; it carries the data that wagons and players keep.
	/// </summary>
	public class Loot : MonoBehaviour
	{
		private const string LOOT_PREFAB_RDATA_PATH = "Prefabs/Game/Loots/P_Loot_";

		public LootData LootData;

		/// <summary>
		/// Where objective markers shown over this loot are placed.
		/// </summary>
		public GameObject ObjectiveMarkerContainer;

		/// <summary>
		/// Instantiates the prefab of the data's loot type and binds it to the data.
		/// </summary>
		public static Loot CreateNewLootObject(LootData aLootData)
		{
			GameObject lPrefab = RData.FromPath(LOOT_PREFAB_RDATA_PATH + aLootData.LootType, typeof(GameObject)).target as GameObject;
			GameObject lLootObject = Object.Instantiate(lPrefab);
			Loot lLoot = lLootObject.GetComponent<Loot>();
			if (lLoot == null)
			{
				lLoot = lLootObject.AddComponent<Loot>();
			}
			lLoot.LootData = aLootData;
			return lLoot;
		}
	}
}
