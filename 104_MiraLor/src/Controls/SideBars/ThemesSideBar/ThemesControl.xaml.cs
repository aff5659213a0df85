/*
 * Builds the themes side bar's view model once a theme implementer and both apply commands are
 * bound, and tears it down when the enclosing side bar closes. Each change to one of those three
 * properties starts an asynchronous load of the built-in themes. A counter shared by these loads
 * and the close handler lets only the newest load publish, so a slower earlier load, or one
 * finishing after close, is discarded. The result lives in a private read-only dependency
 * property, and the previous view model is disposed before being replaced.
 */
using CommonServiceLocator;
using MiraLor.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.SideBars.ThemesSideBar;
/// <summary>
/// Interaction logic for ThemesControl.xaml
/// </summary>
public partial class ThemesControl
{
    /// <summary>
    /// Binds two-way by default, so tab changes made inside the control flow back to the source
    /// without setting Mode in XAML.
    /// </summary>
    public static readonly DependencyProperty SelectedTabProperty = DependencyProperty.Register("SelectedTab", typeof(int), typeof(ThemesControl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ThemesControl), new PropertyMetadata(null));
    /// <summary>
    /// ThemeImplementer and the two apply commands are the only properties with change callbacks;
    /// the others are read when the view model is built, so changing them later does not rebuild
    /// it.
    /// </summary>
    public static readonly DependencyProperty ThemeImplementerProperty = DependencyProperty.Register("ThemeImplementer", typeof(IThemeable), typeof(ThemesControl), new PropertyMetadata(null, OnThemeImplementerChanged));
    public static readonly DependencyProperty ApplyColorSetCommandProperty = DependencyProperty.Register("ApplyColorSetCommand", typeof(ICommand), typeof(ThemesControl), new PropertyMetadata(null, OnApplyColorSetCommandChanged));
    public static readonly DependencyProperty ColorPaletteItemsProviderProperty = DependencyProperty.Register("ColorPaletteItemsProvider", typeof(IColorPaletteItemsProvider), typeof(ThemesControl), new PropertyMetadata(null));
    public static readonly DependencyProperty ApplyFontSetCommandProperty = DependencyProperty.Register("ApplyFontSetCommand", typeof(ICommand), typeof(ThemesControl), new PropertyMetadata(null, OnApplyFontSetCommandChanged));
    public static readonly DependencyProperty ThemeFontsViewModelProeprty = DependencyProperty.Register(nameof(ThemeFontsViewModel), typeof(ThemeFontsViewModel), typeof(ThemesControl), new PropertyMetadata(null));
    public static readonly DependencyProperty ColorOptionsImplementerProperty = DependencyProperty.Register(nameof(ColorOptionsImplementer), typeof(IColorOptions), typeof(ThemesControl), new PropertyMetadata(null));
    public static readonly DependencyProperty FontOptionsImplementerProperty = DependencyProperty.Register(nameof(FontOptionsImplementer), typeof(IFontOptions), typeof(ThemesControl), new PropertyMetadata(null));

    /// <summary>
    /// Registered read-only so only this class, which holds the key, can set the view model;
    /// bindings can still read it.
    /// </summary>
    private static readonly DependencyPropertyKey ThemesControlViewModelPropertyKey = DependencyProperty.RegisterReadOnly("ThemesControlViewModel", typeof(ThemesSideBarViewModel), typeof(ThemesControl), new PropertyMetadata(null));
    private static readonly DependencyProperty ThemesControlViewModelProperty = ThemesControlViewModelPropertyKey.DependencyProperty;

    private LanguageUtils languageUtils;

    /// <summary>
    /// Incremented at the start of each load and on close; a load compares its captured value
    /// afterwards and gives up if it changed.
    /// </summary>
    private int loadVersion;

    public ThemesControl()
    {
        InitializeComponent();

        // Created once per control, so installed input languages are read at construction and
        // reused by every view model built later.
        this.languageUtils = new LanguageUtils();
    }

    #region Public Properties

    public int SelectedTab
    {
        get { return (int)GetValue(SelectedTabProperty); }
        set { SetValue(SelectedTabProperty, value); }
    }

    public DataTemplate ItemTemplate
    {
        get { return (DataTemplate)GetValue(ItemTemplateProperty); }
        set { SetValue(ItemTemplateProperty, value); }
    }

    public IThemeable ThemeImplementer
    {
        get { return (IThemeable)GetValue(ThemeImplementerProperty); }
        set { SetValue(ThemeImplementerProperty, value); }
    }

    public ICommand ApplyColorSetCommand
    {
        get { return (ICommand)GetValue(ApplyColorSetCommandProperty); }
        set { SetValue(ApplyColorSetCommandProperty, value); }
    }

    public IColorPaletteItemsProvider ColorPaletteItemsProvider
    {
        get { return (IColorPaletteItemsProvider)GetValue(ColorPaletteItemsProviderProperty); }
        set { SetValue(ColorPaletteItemsProviderProperty, value); }
    }

    public ICommand ApplyFontSetCommand
    {
        get { return (ICommand)GetValue(ApplyFontSetCommandProperty); }
        set { SetValue(ApplyFontSetCommandProperty, value); }
    }

    public ThemeFontsViewModel ThemeFontsViewModel
    {
        get { return (ThemeFontsViewModel)GetValue(ThemeFontsViewModelProeprty); }
        set { SetValue(ThemeFontsViewModelProeprty, value); }
    }

    public IColorOptions ColorOptionsImplementer
    {
        get { return (IColorOptions)GetValue(ColorOptionsImplementerProperty); }
        set { SetValue(ColorOptionsImplementerProperty, value); }
    }

    public IFontOptions FontOptionsImplementer
    {
        get { return (IFontOptions)GetValue(FontOptionsImplementerProperty); }
        set { SetValue(FontOptionsImplementerProperty, value); }
    }

    private ThemesSideBarViewModel ThemesControlViewModel
    {
        get { return (ThemesSideBarViewModel)GetValue(ThemesControlViewModelProperty); }
        set { SetValue(ThemesControlViewModelPropertyKey, value); }
    }

    #endregion

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Subscribes to the closing of the nearest SideBarBase ancestor; with no such ancestor the
        // view model is only ever replaced, never cleared on close.
        var sidebar = this.FindParent<SideBarBase>();
        if (sidebar != null)
        {
            sidebar.CloseSideBar += Sidebar_CloseSideBar;
        }
    }

    private static void OnThemeImplementerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        TryInitilize(d);
    }

    private static void OnApplyColorSetCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        TryInitilize(d);
    }

    private static void OnApplyFontSetCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        TryInitilize(d);
    }

    private static Task<IEnumerable<ThemeInfoViewModelBase>> GetBuildInThemes(IThemeable themesImplementer)
    {
        return ThemesReader.GetBuildInThemes(themesImplementer);
    }

    /// <summary>
    /// async void because it runs from property-change callbacks that cannot await; it does nothing
    /// until all three required values are non-null, so the order in which they are bound does not
    /// matter.
    /// </summary>
    private static async void TryInitilize(DependencyObject d)
    {
        if (d is ThemesControl themesControl)
        {
            var themeImplementer = themesControl.ThemeImplementer;
            var applyColorSetCommand = themesControl.ApplyColorSetCommand;
            var applyFontSetCommand = themesControl.ApplyFontSetCommand;

            if (applyColorSetCommand != null && themeImplementer != null && applyFontSetCommand != null)
            {
                // Example: setting ThemeImplementer starts load 1, then ApplyFontSetCommand starts
                // load 2; when load 1 returns, loadVersion is 2, so its themes are dropped and
                // only load 2 creates a view model.
                var version = ++themesControl.loadVersion;
                var buildInThemes = await GetBuildInThemes(themeImplementer);
                if (version != themesControl.loadVersion)
                {
                    return;
                }
                // The settings repository is taken from the global service locator here, so one
                // must be registered before the first load completes.
                var viewModel = new ThemesSideBarViewModel(themeImplementer, applyColorSetCommand, applyFontSetCommand, buildInThemes, themesControl.languageUtils, themesControl.ThemeFontsViewModel, themesControl.ColorOptionsImplementer, themesControl.FontOptionsImplementer, ServiceLocator.Current.GetInstance<OfficeSuite.Settings.IApplicationSettingsRepository>());
                themesControl.ThemesControlViewModel?.Dispose();
                themesControl.ThemesControlViewModel = viewModel;
            }
        }
    }

    private void Sidebar_CloseSideBar()
    {
        // Bumping the counter invalidates any load still awaiting themes so it cannot recreate a
        // view model after close; a new one is built only when one of the three required
        // properties changes again.
        loadVersion++;
        ThemesControlViewModel?.Dispose();
        ThemesControlViewModel = null;
    }
}
