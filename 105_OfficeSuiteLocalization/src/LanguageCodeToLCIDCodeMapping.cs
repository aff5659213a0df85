/*
 * Looks up a Windows LCID for a culture name in a fixed table of twenty cultures.
 */
using System.Collections.Generic;

namespace OfficeSuite.Localization
{
    public class LanguageCodeToLCIDCodeMapping
    {
        private readonly static Dictionary<string, int> LCIDCodes = new Dictionary<string, int>
        {
            { "ar-EG", 0x0c01 },
            { "bg-BG", 0x0402 },
            { "de-DE", 0x0407 },
            { "es-ES", 0x040a },
            { "fr-FR", 0x040c },
            { "he-IL", 0x040d },
            { "hi-IN", 0x0439 },
            { "it-IT", 0x0410 },
            { "ja-JP", 0x0411 },
            { "ru-RU", 0x0419 },
            { "th-TH", 0x041e },
            { "zh-CN", 0x0804 },

            { "en-US", 0x0409 },       //  English
            { "sv-SE", 0x041d },       //  Swedish
            { "cs-CZ", 0x0405 },       //  Czech
            { "pl-PL", 0x0415 },       //  Polish
            { "pt-BR", 0x0416 },       //  Portuguese-Brazil
            { "pt-PT", 0x0816 },       //  Portuguese-Portugal
            { "tr-TR", 0x041f },       //  Turkish
            { "kk-KZ", 0x043f },       //  Kazakh
        };

        /// <summary>
        /// Null, empty or unlisted codes return 0. Matching is exact and case-sensitive, so "en-US"
        /// gives 0x0409 while "en-us" gives 0.
        /// </summary>
        public static int GetLCIDCode(string languageCode)
        {
            int lcidCode = 0;
            if (!string.IsNullOrEmpty(languageCode))
            {
                // On a miss, TryGetValue writes 0 into lcidCode, which is the same value it
                // already held.
                LCIDCodes.TryGetValue(languageCode, out lcidCode);
            }

            return lcidCode;

        }
    }
}
