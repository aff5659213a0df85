using MiraLor.Settings;

namespace PDFCommon.Settings
{
    /// <summary>
    /// How often a win-back offer (its dialog or its banderol) has been shown: the day it was last shown, in days left
    /// of the offer, and the counts in all and on that day. Kept as JSON in IPdfExtraWinBackSettings.
    /// </summary>
    public class PdfExtraWinBackDisplaySettings : IPdfExtraWinBackDisplaySettings
    {
        /// <summary>
        /// int.MaxValue until the offer is first shown, so that the first comparison counts as a new day.
        /// </summary>
        public int DisplayDay { get; set; } = int.MaxValue;

        public int DisplayCount { get; set; }

        public int DisplayCountPerDay { get; set; }
    }
}
