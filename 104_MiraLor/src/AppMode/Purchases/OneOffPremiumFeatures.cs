/*
 * Defines the one-off edition feature codes, names the 2023 code as the current one, and lists the
 * earlier codes with the newest first.
 */
using System.Collections.Generic;

namespace MiraLor.AppMode.Purchases
{
    public static class OneOffPremiumFeatures
    {
        public const string OneOff2019 = "OSP-W-2019";
        public const string OneOff2021 = "OSP-W-2021";
        public const string OneOff2023 = "OSP-W-2023";

        /// <summary>
        /// Evaluated on each read, but it always returns the 2023 code.
        /// </summary>
        public static string CurrentOneOffFeature => OneOff2023;

        public static IReadOnlyList<string> PreviousOneOffEditions { get; } = new List<string>
        {
            OneOff2021,
            OneOff2019
        };
    }
}
