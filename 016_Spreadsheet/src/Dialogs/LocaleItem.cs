/*
 * Pairs a locale id with its display name; AutomationId embeds the id, e.g. Lcid 1033 gives
 * "Locale1033Item".
 */
namespace Spreadsheet.Dialogs
{
    public class LocaleItem
    {
        public int Lcid { get; internal set; }

        public string DisplayName { get; internal set; }

        public string AutomationId
        {
            get { return $"Locale{Lcid}Item"; }
        }
    }
}
