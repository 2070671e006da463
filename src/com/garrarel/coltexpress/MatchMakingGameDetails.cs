using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace com.garrarel.coltexpress
{
	/// <summary>
	/// Matchmaking panel showing the variants and options of the game being joined. A game's
	/// configuration carries them as their enum names, and the panel shows them by name.
	/// </summary>
	public class MatchMakingGameDetails : MonoBehaviour
	{
		public TextMeshProUGUI m_VariantsText;
		public TextMeshProUGUI m_OptionsText;

		private List<EGameVariantType> m_Variants = new List<EGameVariantType>();
		private List<EGameOption> m_Options = new List<EGameOption>();

		public void SetVariants(List<EGameVariantType> aVariants)
		{
			m_Variants = aVariants;
			Show(m_VariantsText, m_Variants);
		}

		public void SetVariants(string[] aVariants)
		{
			SetVariants(ParseAll<EGameVariantType>(aVariants));
		}

		public void SetOptions(List<EGameOption> aOptions)
		{
			m_Options = aOptions;
			Show(m_OptionsText, m_Options);
		}

		private static void Show<T>(TextMeshProUGUI aText, List<T> aValues)
		{
			if (aText != null)
			{
				aText.text = string.Join(", ", aValues.ConvertAll(v => v.ToString()).ToArray());
			}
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
