namespace QuareFen.Account.Analytics
{
    /// <summary>
    /// The account flows' analytics (sign-in and its dialogs), as the common registrations hand it on; the suite's
    /// GA4 analytics tracks them.
    /// </summary>
    public interface IAccountAnalytics
    {
    }
}
