/*
 * Holds analytics event names as string constants whose values equal their identifiers, so callers
 * write SystemEvents.app_start instead of a literal.
 */
namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Being const, these values are copied into calling assemblies at compile time, so changing
    /// one needs those callers rebuilt.
    /// </summary>
    public static class SystemEvents
    {
        public const string page_view = "page_view";

        public const string app_start = "app_start";

        public const string cust_first_open = "cust_first_open";

        public const string cust_app_update = "cust_app_update";

        public const string cust_user_engagement = "cust_user_engagement";

        public const string update_found = "update_found";

        public const string upgrade_to_64 = "upgrade_to_64";

        public const string select_content = "select_content";
    }
}
