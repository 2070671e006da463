/*
 * Turns an ELanguage into a two-letter language code, a language-region code, or a CultureInfo
 * built from that language-region code. The default branch covers English and any value without
 * its own case, so these give en and en-US. If the culture cannot be found, the CultureInfo falls
 * back to the invariant culture instead of throwing.
 */
using System.Globalization;

namespace com.garrarel.coltexpress
{
	public static class ELanguageExtensions
	{
		public static string ToShortCode(this ELanguage aLanguage)
		{
			switch (aLanguage)
			{
				case ELanguage.French: return "fr";
				case ELanguage.German: return "de";
				case ELanguage.Italian: return "it";
				case ELanguage.Spanish: return "es";
				case ELanguage.Vietnamese: return "vi";
				default: return "en";
			}
		}

		public static string ToFullCode(this ELanguage aLanguage)
		{
			switch (aLanguage)
			{
				case ELanguage.French: return "fr-FR";
				case ELanguage.German: return "de-DE";
				case ELanguage.Italian: return "it-IT";
				case ELanguage.Spanish: return "es-ES";
				case ELanguage.Vietnamese: return "vi-VN";
				default: return "en-US";
			}
		}

		public static CultureInfo ToCultureInfo(this ELanguage aLanguage)
		{
			try
			{
				return new CultureInfo(aLanguage.ToFullCode());
			}
			catch (CultureNotFoundException)
			{
				// Runtimes without culture data only know the invariant culture.
				return CultureInfo.InvariantCulture;
			}
		}
	}
}
