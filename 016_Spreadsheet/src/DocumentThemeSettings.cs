/*
 * Serializable holder for a document theme that defaults to ApplicationTheme.WacWhite; ValueEquals
 * is true only for another instance with an equal theme.
 */
using System;
using QuareFen.Wpf.Themes;

namespace Spreadsheet
{
    [Serializable]
    public class DocumentThemeSettings
    {
        public ApplicationTheme DocumentTheme { get; set; } = ApplicationTheme.WacWhite;

        public bool ValueEquals(object obj)
        {
            return obj is DocumentThemeSettings otherDocumentThemeSettings &&
                   otherDocumentThemeSettings.DocumentTheme == DocumentTheme;
        }
    }
}
