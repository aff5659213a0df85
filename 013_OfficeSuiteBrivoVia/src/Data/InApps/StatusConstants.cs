/*
 * String constants for the in-app statuses "simple", "upgrade" and "no".
 */
namespace OfficeSuite.BrivoVia.Data.InApps;

public static class StatusConstants
{
    public const string Simple = "simple";
    public const string Upgrade = "upgrade";
    public const string No = "no";
}
