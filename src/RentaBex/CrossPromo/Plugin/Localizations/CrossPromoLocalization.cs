/*
 * Text lookup by key: Get returns the text stored by Set for that key, or the key itself when none
 * was stored, and a later Set replaces it.
 */
using System.Collections.Generic;

namespace RentaBex.CrossPromo.Plugin.Localizations
{
    public static class CrossPromoLocalization
    {
        private static readonly Dictionary<string, string> s_Texts = new Dictionary<string, string>();

        public static string Get(string aKey)
        {
            string text;
            return s_Texts.TryGetValue(aKey, out text) ? text : aKey;
        }

        public static void Set(string aKey, string aText)
        {
            s_Texts[aKey] = aText;
        }
    }
}
