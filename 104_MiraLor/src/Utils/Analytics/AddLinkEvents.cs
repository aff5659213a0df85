/*
 * Analytics event names for beginning and for launching link editing.
 */
namespace MiraLor.Utils.Analytics;

public static class AddLinkEvents
{
    public const string editlink_begin = "editlink_begin";
    public const string editlink_launch = "editlink_launch";
}
