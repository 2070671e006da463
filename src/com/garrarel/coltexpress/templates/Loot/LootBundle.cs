/*
 * Serializable count of loots (numbLoots) of an integer loot type.
 */
using System;

namespace com.garrarel.coltexpress.templates.Loot
{
	[Serializable]
	public class LootBundle
	{
		public int lootType;
		public int numbLoots;
	}
}
