namespace MiraLor.Banderols.UI.TrialBanderol
{
    public static class TrialBanderolSeverityDefiner
    {
        /// <summary>
        /// Thresholds are checked in order, High first, and both are inclusive. With 3 and 7, 2
        /// days gives High, 5 gives Normal and 8 gives Low. Zero or negative days give High.
        /// </summary>
        public static TrialBanderolSeverity Get(int daysLeft, int highSeverityDays, int normalSeverityDays)
        {
            TrialBanderolSeverity severity;
            if (daysLeft <= highSeverityDays)
            {
                severity = TrialBanderolSeverity.High;
            }
            else if (daysLeft <= normalSeverityDays)
            {
                severity = TrialBanderolSeverity.Normal;
            }
            else
            {
                severity = TrialBanderolSeverity.Low;
            }

            return severity;
        }
    }
}
