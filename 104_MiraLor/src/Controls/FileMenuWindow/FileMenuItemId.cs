/*
 * Holds the string ids that name file menu entries; CommonFileMenuItemsFactory uses them both in
 * the order list from Arrange and as keys in the creator dictionary from Get.
 */
namespace MiraLor.Controls.FileMenuWindow
{
    /// <summary>
    /// Each value equals its field's name. Because the fields are const, the strings are compiled
    /// into the code that uses them, and the dictionary in Get, which uses the default string
    /// comparer, matches them with ordinal, case-sensitive comparison.
    /// </summary>
    public class FileMenuItemId
    {
        public const string Info = "Info";
        public const string Account = "Account";
        public const string New = "New";
        public const string Open = "Open";
        public const string Save = "Save";
        public const string Sync = "Sync";
        public const string SaveAs = "SaveAs";
        public const string Print = "Print";
        public const string Share = "Share";
        public const string ExportToPDF = "ExportToPDF";
        public const string Close = "Close";
        public const string Settings = "Settings";
        public const string ContactSupport = "ContactSupport";
        public const string About = "About";
        public const string Import = "Import";
        public const string Home = "Home";
        public const string Separator = "Separator";
    }
}
