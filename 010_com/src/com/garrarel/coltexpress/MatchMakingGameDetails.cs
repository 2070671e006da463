using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Matchmaking panel showing the variants and options of the game being joined. A game's
	/// configuration carries them as their enum names.
	/// </summary>
	public class MatchMakingGameDetails : MonoBehaviour
	{
		private List<EGameVariantType> m_Variants = new List<EGameVariantType>();
		private List<EGameOption> m_Options = new List<EGameOption>();

		public void SetVariants(List<EGameVariantType> aVariants)
		{
			m_Variants = aVariants;
		}

		public void SetVariants(string[] aVariants)
		{
			SetVariants(ParseAll<EGameVariantType>(aVariants));
		}

		public void SetOptions(List<EGameOption> aOptions)
		{
			m_Options = aOptions;
		}

		public void SetOptions(string[] aOptions)
		{
			SetOptions(ParseAll<EGameOption>(aOptions));
		}

		private static List<T> ParseAll<T>(string[] aNames) where T : struct
		{
			List<T> values = new List<T>();
			if (aNames == null)
			{
				return values;
			}
			for (int i = 0; i < aNames.Length; i++)
			{
				T value;
				if (Enum.TryParse(aNames[i], out value))
				{
					values.Add(value);
				}
			}
			return values;
		}
	}
}
