/*
 * Combines the side bar's theme, color-set and font-set view models and keeps them consistent. The
 * constructor builds all three from the same inputs, seeds the color and font selection from the
 * current theme, and only then subscribes to their change events. A theme change reseeds colors
 * and fonts, while a color or font change makes the theme list refresh its current themes. The
 * owner must call Dispose, which disposes the three child view models.
 */
using MiraLor.ViewModels;
using OfficeSuite.Settings;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
internal class ThemesSideBarViewModel : BindableBase
{
    private ColorSetViewModel colorSetViewModel;
    private ThemesViewModel themesViewModel;
    private FontsViewModel fontsViewModel;

    public ThemesSideBarViewModel(IThemeable themesImplementer, ICommand applyColorSetCommand, ICommand applyFontSetCommand, IEnumerable<ThemeInfoViewModelBase> buildInThemes, LanguageUtils languageUtils, ThemeFontsViewModel themeFontsVM, IColorOptions colorOptionsImplementer, IFontOptions fontOptionsImplementer, IApplicationSettingsRepository applicationSettingsRepository)
    {
        themesViewModel = new ThemesViewModel(themesImplementer, buildInThemes, applicationSettingsRepository);
        colorSetViewModel = new ColorSetViewModel(applyColorSetCommand, buildInThemes, colorOptionsImplementer, applicationSettingsRepository);
        fontsViewModel = new FontsViewModel(applyFontSetCommand, languageUtils, themeFontsVM, fontOptionsImplementer, applicationSettingsRepository);

        // Runs before the subscriptions below, so any events raised while seeding do not reach
        // this class's handlers.
        InitializeColorsAndFonts();

        this.ColorSetViewModel.ColorSetChanged += ColorSetViewModel_ColorSetChanged;
        this.ThemesViewModel.ThemeChanged += ThemesViewModel_ThemeChanged;
        this.FontsViewModel.FontSetChanged += FontsViewModel_FontSetChanged;
    }

    public ThemesViewModel ThemesViewModel
    {
        get { return themesViewModel; }
        set { SetProperty(ref themesViewModel, value); }
    }

    public ColorSetViewModel ColorSetViewModel
    {
        get { return colorSetViewModel; }
        set { SetProperty(ref colorSetViewModel, value); }
    }

    public FontsViewModel FontsViewModel
    {
        get { return fontsViewModel; }
        set { SetProperty(ref fontsViewModel, value); }
    }

    public void Dispose()
    {
        this.ColorSetViewModel?.Dispose();
        this.ThemesViewModel?.Dispose();
        this.FontsViewModel?.Dispose();
    }

    /// <summary>
    /// With a single current theme, colors come from the color options' scheme info when present,
    /// otherwise from the theme, and fonts always come from the theme; with no current theme, both
    /// are worked out from the selection instead.
    /// </summary>
    private void InitializeColorsAndFonts()
    {
        var currentThemeViewModel = this.ThemesViewModel.CurrentTheme;
        var currentColorSchmeInfo = this.ColorSetViewModel.ColorOptionsImplementer?.ColorSchemeInfo;

        if (currentThemeViewModel != null)
        {
            if (currentColorSchmeInfo != null)
            {
                HandleColorSetMultipleSelection(currentColorSchmeInfo);
            }
            else
            {
                InitializeColorSet(currentThemeViewModel.Colors, currentThemeViewModel.ColorSchemeName);
            }

            this.FontsViewModel.InitializeFonts(currentThemeViewModel.FontScripts, currentThemeViewModel.FontSchemeName);
        }
        else
        {
            HandleThemeMultipleSelection(currentColorSchmeInfo);
        }
    }

    private void HandleThemeMultipleSelection(IColorSchemeInfo colorScheme)
    {
        HandleColorSetMultipleSelection(colorScheme);
        HandleFontSetMultipleSelection();
    }

    private void InitializeColorSet(IList<uint> colors, string name)
    {
        var colorsCollection = ColorConverterHelper.ColorsFromInt(colors);
        this.ColorSetViewModel.InitializeColorSet(colorsCollection, name);
    }

    private void HandleColorSetMultipleSelection(IColorSchemeInfo colorScheme)
    {
        // A scheme counts only if it has at least one color and a non-empty name; otherwise the
        // selected color set is cleared to null.
        if (colorScheme != null && colorScheme.Colors.Any() && !string.IsNullOrEmpty(colorScheme.Name))
        {
            InitializeColorSet(colorScheme.Colors, colorScheme.Name);
        }
        else
        {
            this.ColorSetViewModel.CurrentThemeColorSet = null;
        }
    }

    private void HandleFontSetMultipleSelection()
    {
        // Only the first theme group is inspected, and current themes are compared by their Latin
        // major and minor font pair joined as "major - minor".
        var currentThemes = this.ThemesViewModel.ThemeGroups?.First()?.Items?.Where(e => e.IsCurrent).ToList();
        var allDifferentFonts = currentThemes?.Select(e => e.FontScripts.LatinScript.MajorFont + " - " + e.FontScripts.LatinScript.MinorFont).Distinct().Count() ?? 0;
        // Example: two current themes both giving "A - B" yield 1 distinct pair and load the first
        // theme's fonts; pairs "A - B" and "C - B" give 2, and no current themes give 0, both
        // clearing the font set.
        if (allDifferentFonts == 1)
        {
            var col = currentThemes.First();
            this.FontsViewModel.InitializeFonts(col.FontScripts, col.FontSchemeName);
        }
        else
        {
            this.FontsViewModel.SelectedFontSet = null;
        }
    }

    private void ThemesViewModel_ThemeChanged(object sender, EventArgs e)
    {
        InitializeColorsAndFonts();
    }

    private void ColorSetViewModel_ColorSetChanged(object sender, EventArgs e)
    {
        // A null color set, as left when no scheme applies, triggers no theme update.
        if (colorSetViewModel.CurrentThemeColorSet != null)
        {
            this.ThemesViewModel.UpdateCurrentThemes();
        }
    }

    private void FontsViewModel_FontSetChanged(object sender, EventArgs e)
    {
        // A font change with no single current theme leaves the themes untouched.
        if (themesViewModel.CurrentTheme != null)
        {
            this.ThemesViewModel.UpdateCurrentThemes();
        }
    }
}
