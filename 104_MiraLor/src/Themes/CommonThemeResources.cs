/*
 * Base class that builds a theme's WPF resource dictionaries per ApplicationTheme and hands them
 * to ThemesResources. Each dictionary is a ThemedResourceDictionary wrapping a delegate that takes
 * the theme. Subclasses supply only module colors, document colors, extra dictionaries and an
 * image-moniker dictionary. Module colors are merged with the shared common and icon-set color
 * tables.
 */
using System;
using QuareFen.Wpf.Controls.Themes;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Themes;
using System.Collections.Generic;
using System.Windows;
using MiraLor.Themes;

namespace MiraLor.Themes
{
    public abstract class CommonThemeResources : ThemesResources
    {
        protected abstract KeyValuePair<string, uint>[] GetModuleThemeColors(ApplicationTheme applicationTheme);
        protected abstract KeyValuePair<string, uint>[] GetDocumentsThemeColors(ApplicationTheme applicationTheme);
        protected abstract IEnumerable<ResourceDictionary> GetAdditionalModuleThemeResource(ApplicationTheme applicationTheme);
        protected abstract ResourceDictionary GetImageMonikersResourceDictionary(ApplicationTheme applicationTheme);


        public CommonThemeResources(ImageLibrary imageLibrary) : base(imageLibrary)
        {
        }

        /// <summary>
        /// Sealed, so subclasses shape document resources only through GetDocumentsThemeColors.
        /// </summary>
        protected sealed override IEnumerable<ThemedResourceDictionary> GetDocumentThemeResourceDictionaries()
        {
            return new[] { new ThemedResourceDictionary(GetDocumentThemeDictionaries) };
        }

        protected sealed override IEnumerable<ThemedResourceDictionary> GetApplicationThemeDictionaries()
        {
            // The application list is, in order: colors, then additional dictionaries, then
            // images.
            return new[] { GetColorsThemedResourceDictionary(), GetAdditionalThemeDictionary(), GetImagesThemeResourceDictionary() };
        }

        private IEnumerable<ResourceDictionary> GetDocumentThemeDictionaries(ApplicationTheme applicationTheme)
        {
            // A null result from the subclass becomes an empty table, so a document dictionary is
            // still created.
            var documentColors = GetDocumentsThemeColors(applicationTheme) ?? Array.Empty<KeyValuePair<string, uint>>();
            return new[] { CreateThemeColorResources(applicationTheme, new[] { documentColors }) };
        }

        private IEnumerable<ResourceDictionary> GetAdditionalThemeDictionaries(ApplicationTheme applicationTheme)
        {
            // ApplicationTheme.Default selects the first XAML source; every other theme selects
            // the dark one.
            var otherModuleTheme = new ResourceDictionary
            {
                Source = new Uri(applicationTheme == ApplicationTheme.Default ? "pack://application:,,,/OfficeSuite;component/defaultthemecolors.xaml" : "pack://application:,,,/OfficeSuite;component/darkdefaultthemecolors.xaml", UriKind.RelativeOrAbsolute)
            };
            var additionalThemeResources = new List<ResourceDictionary> { otherModuleTheme };
            // Built-in colors come first and the subclass's dictionaries follow. AddRange throws
            // if the subclass returns null.
            additionalThemeResources.AddRange(GetAdditionalModuleThemeResource(applicationTheme));
            return additionalThemeResources;
        }

        private ThemedResourceDictionary GetImagesThemeResourceDictionary()
        {
            return new ThemedResourceDictionary(GetImageMonikersResourceDictionary);
        }

        private ThemedResourceDictionary GetColorsThemedResourceDictionary()
        {
            return new ThemedResourceDictionary(CreateModuleColorsThemeResourceDictionary);
        }

        private ThemedResourceDictionary GetAdditionalThemeDictionary()
        {
            return new ThemedResourceDictionary(GetAdditionalThemeDictionaries);
        }

        private ResourceDictionary CreateModuleColorsThemeResourceDictionary(ApplicationTheme applicationTheme)
        {
            // The three tables are added in a fixed order: common, icon set, then module. The
            // module table is passed through even if it is null.
            var lookupList = new List<KeyValuePair<string, uint>[]>(3);
            var commonThemeColors = CommonThemeColors.GetThemeColors(applicationTheme);
            var iconSetThemeColors = IconSetThemeColors.GetThemeColors(applicationTheme);
            var moduleThemeColors = GetModuleThemeColors(applicationTheme);
            lookupList.Add(commonThemeColors);
            lookupList.Add(iconSetThemeColors);
            lookupList.Add(moduleThemeColors);
            return CreateThemeColorResources(applicationTheme, lookupList);
        }
    }
}
