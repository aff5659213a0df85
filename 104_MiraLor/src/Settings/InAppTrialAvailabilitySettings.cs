namespace MiraLor.Settings
{
    /// <summary>
    /// One in-app's cached trial availability, as the trial availability cache keeps it.
    /// </summary>
    public class InAppTrialAvailabilitySettings
    {
        public string InApp { get; set; }

        public bool IsTrialAvailable { get; set; }

        public bool IsTrialConsumed { get; set; }
    }
}
