namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The key activation's analytics, as the common registrations hand it on; the suite's GA4 analytics tracks it.
    /// </summary>
    public interface IActivateWithKeyAnalytics
    {
    }
}
