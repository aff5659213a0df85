/*
 * Exposes the PDF bookmark URI history held in RenriNia settings, giving an empty list when none
 * is stored and writing replacements back through RenriNia.ChangeSettings.
 */
using System.Collections.Generic;
using MiraLor;

namespace PDFApp.Bookmarks
{
    public static class BookmarksSettings
    {
        public static List<string> URIHistoryList
        {
            get
            {
                // When nothing is stored, the new empty list is not saved, so callers must assign
                // the property to keep any additions.
                return (List<string>)RenriNia.Settings.PDF.Bookmarks.URIHistoryList ?? new List<string>();
            }
            set
            {
                RenriNia.ChangeSettings(settings =>
                {
                    settings.PDF.Bookmarks.URIHistoryList = value;
                    return true;
                });
            }
        }
    }
}
