/*
 * Analytics event name for launching make-searchable from find.
 */
namespace MiraLor.Utils.Analytics;

public static class FindEvents
{
    public const string find_make_searchable_launch = "find_make_searchable_launch";
}
