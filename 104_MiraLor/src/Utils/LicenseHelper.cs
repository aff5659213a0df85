namespace MiraLor.Utils
{
    /// <summary>
    /// Whether the user's licence pays for a feature: a premium account's does.
    /// </summary>
    public static class LicenseHelper
    {
        public static bool IsPaidFeatureEnabled(Feat feature) => BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremium;
    }
}
