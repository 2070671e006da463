/*
 * Template for one wagon: its prefab and texture paths, flags for locomotive, roof and gatling
 * gun, the gun's aim side and prefab path, and the loot bundles for the top and the bottom.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;
using com.garrarel.coltexpress.templates.Loot;

namespace com.garrarel.coltexpress.templates.Train
{
	[Serializable]
	public class TWagon : Template
	{
		public string prefabPath;
		public string texturePath;
		public bool isLocomotive;
		public bool hasRoof;
		public bool hasGatlingGun;
		public bool isGatlingGunAimingLeft;
		public string gatlingGunPrefabPath;
		public List<LootBundle> topLoots = new List<LootBundle>();
		public List<LootBundle> bottomLoots = new List<LootBundle>();
	}
}
