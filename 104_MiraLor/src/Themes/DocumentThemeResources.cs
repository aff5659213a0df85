using System;
using System.Collections.Generic;
using System.Windows;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Themes;

namespace MiraLor.Themes
{
    /// <summary>
    /// The document programs' theme resources (the word processor, spreadsheet, presentations and PDF programs): the
    /// shared colour tables and image monikers, and the shared pages that their common code looks up by key (the dialog
    /// window style, the comments' templates) or by type (the banderols panel's style and its banderols' templates); each
    /// program's App.xaml merges its own dictionaries.
    /// </summary>
    public class DocumentThemeResources : CommonThemeResources, IApplicationResources
    {
        public DocumentThemeResources(ImageLibrary imageLibrary)
            : base(imageLibrary)
        {
        }

        protected override void LoadApplicationResources()
        {
            base.AddDictionary("pack://application:,,,/OfficeSuite;component/generic.xaml");
            base.AddDictionary("pack://application:,,,/OfficeSuite;component/windowbasestyle.xaml");
            base.AddDictionary("pack://application:,,,/OfficeSuite;component/comments/threadedcommentsresources.xaml");
        }

        protected override KeyValuePair<string, uint>[] GetModuleThemeColors(ApplicationTheme applicationTheme)
        {
            return Array.Empty<KeyValuePair<string, uint>>();
        }

        protected override KeyValuePair<string, uint>[] GetDocumentsThemeColors(ApplicationTheme applicationTheme)
        {
            return null;
        }

        protected override IEnumerable<ResourceDictionary> GetAdditionalModuleThemeResource(ApplicationTheme applicationTheme)
        {
            return [];
        }

        protected override ResourceDictionary GetImageMonikersResourceDictionary(ApplicationTheme applicationTheme)
        {
            return new CommonImageMonikersResourceDictionary();
        }

        void IApplicationResources.ReloadThemeResources(ApplicationTheme applicationTheme)
        {
            ReloadThemeResources(applicationTheme);
        }

        void IApplicationResources.ReloadDocumentThemeResources(ApplicationTheme applicationTheme)
        {
            ReloadDocumentThemeResources(applicationTheme);
        }

        void IApplicationResources.ReloadScopedThemeResources(FrameworkElement frameworkElement, ApplicationTheme applicationTheme, ThemedResourceDictionarySources themedScopedResourceDictionarySource)
        {
            ReloadScopedThemeResources(frameworkElement, applicationTheme, themedScopedResourceDictionarySource);
        }
    }
}
