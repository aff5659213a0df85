/*
 * Internal analytics event names for ad banner impressions and for opened links.
 */
namespace MiraLor.Utils.Analytics;

internal static class AdsEvents
{
    public const string adbanner_open_link = "adbanner_open_link";
    public const string adbanner_shown = "adbanner_shown";
}
