/*
 * Count of loots whose type is given by a string, where LootBundle uses an integer.
 */
using System;

namespace com.garrarel.coltexpress.templates.Loot
{
	[Serializable]
	public class LootTemplateBundle
	{
		public string lootType;
		public int numbLoots;
	}
}
