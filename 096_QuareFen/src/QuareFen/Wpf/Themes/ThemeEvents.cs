using System;

namespace QuareFen.Wpf.Themes
{
    public class ApplicationThemeAppliedEventArgs : EventArgs
    {
        public ApplicationThemeAppliedEventArgs(ApplicationTheme applicationTheme)
        {
            ApplicationTheme = applicationTheme;
        }

        public ApplicationTheme ApplicationTheme { get; }
    }

    public class DocumentThemeAppliedEventArgs : EventArgs
    {
        public DocumentThemeAppliedEventArgs(ApplicationTheme documentTheme)
        {
            DocumentTheme = documentTheme;
        }

        public ApplicationTheme DocumentTheme { get; }
    }
}
