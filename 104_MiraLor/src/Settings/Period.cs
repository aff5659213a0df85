namespace MiraLor.Settings
{
    /// <summary>
    /// The win-back rule period that is being counted (its range) and how often the offer was shown in it; kept as JSON
    /// in the win-back settings (WinBackSettings).
    /// </summary>
    public class Period
    {
        public int Min { get; set; }

        public int Max { get; set; }

        public int DisplayCount { get; set; }
    }
}
