/*
 * Template of game-wide settings: the locomotive, the classic mode wagons and allowed round cards,
 * the security, arboretum and library wagons, the default deck, and the horse prefab path and its
 * animations.
 */
using System;
using System.Collections.Generic;
using com.garrarel.snowstorm.template;

namespace com.garrarel.coltexpress.templates
{
	[Serializable]
	public class TGameSettings : Template
	{
		public string locomotive;
		public List<string> classicModeWagons = new List<string>();
		public string securityWagon;
		public string arboretumWagon;
		public string libraryWagon;
		public List<string> classicModeAllowedRoundCards = new List<string>();
		public string defaultDeck;
		public string horsePrefabPath;
		public string horseDefaultAnimations;

		/// <summary>
		/// Nested template type that declares nothing beyond Id and Name.
		/// </summary>
		[Serializable]
		public class TDisplaySettings : Template
		{
		}
	}
}
