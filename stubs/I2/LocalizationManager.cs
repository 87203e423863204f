// Stand-in for I2 Localization's LocalizationManager (I2.Loc): English only, terms read from the terms
// file Resources/I2Terms (term -> text). An unknown term answers the term itself.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public static class LocalizationManager
    {
        public const string TermsResource = "I2Terms";

        static Dictionary<string, string> s_terms;
        static string s_language = "English";

        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();
        /// <summary>
        /// This is always false here. In I2 it follows whether the current language is written
        /// right to left.
        /// </summary>
        public static bool IsRight2Left { get { return false; } }

        public static string CurrentLanguage
        {
            get { return s_language; }
            // Any string is stored without a check, and terms stay English. In I2, setting the
            // language switches the loaded translations.
            set { s_language = value; }
        }

        static Dictionary<string, string> Terms
        {
            get
            {
                if (s_terms != null) return s_terms;
                TextAsset asset = Resources.Load<TextAsset>(TermsResource);
                if (asset == null || string.IsNullOrEmpty(asset.text))
                {
                    Debug.LogWarning("[I2] no terms in Resources/" + TermsResource);
                    return new Dictionary<string, string>();
                }
                s_terms = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
                return s_terms;
            }
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            if (Term == null) return null;
            string text;
            if (Terms.TryGetValue(Term, out text)) return text;
            Debug.LogWarning("[I2] missing term " + Term);
            return Term;
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            return string.Equals(Language, "English", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>No localized components exist here; the call does nothing.</summary>
        public static void LocalizeAll(bool Force = false)
        {
        }
    }
}
