/*
 * Template for one loot: its loot type number and its value.
 */
using System;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates.Loot
{
	[Serializable]
	public class TLoot : Template
	{
		public int lootType;
		public int value;
	}
}
