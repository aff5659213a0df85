using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Themes;

namespace QuareFen.Wpf.Controls.Themes;

/// <summary>The image monikers of an application (its ImageResourceDictionary).</summary>
public interface IImageMonikerResourceDictionary
{
}

/// <summary>
/// An application's resource dictionaries: its own (LoadApplicationResources, once), and those of
/// the application and document themes, which the themes manager reloads for the theme chosen.
/// </summary>
public abstract class ThemesResources
{
    private List<ThemedResourceDictionary> applicationThemeDictionaries;
    private List<ThemedResourceDictionary> documentThemeDictionaries;

    protected ThemesResources(ImageLibrary imageLibrary)
    {
        ImageLibrary = imageLibrary;
    }

    protected ImageLibrary ImageLibrary { get; }

    /// <summary>
    /// A dictionary of brushes, KEYBrush for each colour (ARGB) of the tables; a colour of a later
    /// table replaces one of the same key before it.
    /// </summary>
    public static ResourceDictionary CreateThemeColorResources(ApplicationTheme applicationTheme, IEnumerable<KeyValuePair<string, uint>[]> colorTables)
    {
        var resources = new ResourceDictionary();
        foreach (KeyValuePair<string, uint> color in colorTables.Where(table => table != null).SelectMany(table => table))
        {
            uint argb = color.Value;
            var brush = new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            brush.Freeze();
            resources[color.Key + "Brush"] = brush;
        }

        return resources;
    }

    public static ResourceDictionary CreateThemeColorResources(ApplicationTheme applicationTheme, params KeyValuePair<string, uint>[][] colorTables) =>
        CreateThemeColorResources(applicationTheme, (IEnumerable<KeyValuePair<string, uint>[]>)colorTables);

    protected abstract void LoadApplicationResources();

    protected abstract IEnumerable<ThemedResourceDictionary> GetApplicationThemeDictionaries();

    protected abstract IEnumerable<ThemedResourceDictionary> GetDocumentThemeResourceDictionaries();

    /// <summary>Merges the dictionary into the application's; one that is not shipped is left out.</summary>
    protected void AddDictionary(string source)
    {
        try
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(source, UriKind.RelativeOrAbsolute) });
        }
        catch (IOException)
        {
        }
    }

    protected void ReloadThemeResources(ApplicationTheme applicationTheme)
    {
        if (applicationThemeDictionaries == null)
        {
            LoadApplicationResources();
            applicationThemeDictionaries = MergeIntoApplication(GetApplicationThemeDictionaries());
        }

        applicationThemeDictionaries.ForEach(dictionary => dictionary.Apply(applicationTheme));
    }

    protected void ReloadDocumentThemeResources(ApplicationTheme applicationTheme)
    {
        documentThemeDictionaries ??= MergeIntoApplication(GetDocumentThemeResourceDictionaries());
        documentThemeDictionaries.ForEach(dictionary => dictionary.Apply(applicationTheme));
    }

    /// <summary>Replaces the element's dictionaries that come from the sources with the theme's.</summary>
    protected void ReloadScopedThemeResources(FrameworkElement frameworkElement, ApplicationTheme applicationTheme, ThemedResourceDictionarySources themedScopedResourceDictionarySource)
    {
        var merged = frameworkElement.Resources.MergedDictionaries;
        foreach (ResourceDictionary old in merged.Where(dictionary => dictionary.Source != null && themedScopedResourceDictionarySource.Contains(dictionary.Source)).ToList())
        {
            merged.Remove(old);
        }

        foreach (Uri source in themedScopedResourceDictionarySource.GetSources(applicationTheme))
        {
            merged.Add(new ResourceDictionary { Source = source });
        }
    }

    private static List<ThemedResourceDictionary> MergeIntoApplication(IEnumerable<ThemedResourceDictionary> dictionaries)
    {
        List<ThemedResourceDictionary> list = dictionaries.ToList();
        list.ForEach(Application.Current.Resources.MergedDictionaries.Add);
        return list;
    }
}
