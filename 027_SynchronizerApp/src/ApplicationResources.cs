/*
 * Supplies this application's WPF resources to a shared theme-resource base class. It names the
 * XAML resource dictionaries to load and returns the app's theme color table. It also reports that
 * there are no document colors and no extra themed dictionaries, and provides the image-moniker
 * dictionary. The base class calls the protected overrides when it builds or reloads resources, so
 * this class only answers those queries. The three explicit IApplicationResources members let
 * callers start the base class's reload methods through the interface, passing the same arguments
 * through.
 */
using System.Collections.Generic;
using System.Windows;
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Themes;
using MiraLor.Themes;
using SynchronizerApp.Themes;

namespace SynchronizerApp;

internal class ApplicationResources : CommonThemeResources, IApplicationResources
{
    /// <summary>
    /// The image library goes only to the base constructor; this class keeps no field for it.
    /// </summary>
    public ApplicationResources(ImageLibrary imageLibrary)
        : base(imageLibrary)
    {            
    }

    /// <summary>
    /// Called by the base class when it builds resources; each AddDictionary call registers one
    /// XAML dictionary.
    /// </summary>
    protected override void LoadApplicationResources()
    {
        // Plain relative paths like this one point at XAML inside this application. The pack URIs
        // below name another referenced assembly after the three commas, and the file inside it
        // after ';component/'.
        base.AddDictionary("Themes/SynchronizerDefaultThemeResources.xaml");
        // If the base merges these in call order, WPF resource lookup searches later merged
        // dictionaries first. A key defined again further down then wins over an earlier one, so
        // moving a line can change which style applies.
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/FontDetails.xaml");
        base.AddDictionary("pack://application:,,,/QuareFen.Wpf.Controls;component/Themes/QuareFen.Wpf.Controls.GlobalStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/BaseResources.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/MenuStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/Generic.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/Shadows.xaml");
        base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/QuareFen.Windows.Controls.xaml");
        base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/FluentRibbon/MSFluentStyles.xaml");
        base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/QuareFen.Dialogs.Styles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/Styles/OfficeSuite.Dialogs.Styles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/DefaultContextMenuStyle.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Resources/BaseContextMenus.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/RibbonDropDownStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/BaseControlsStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/OfficeWindowStyle.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/DialogControlMetrics.xaml");
        base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/Dialogs/DialogComponentsMetrics.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/WindowBaseStyle.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/StatusLineStyles.xaml");
        base.AddDictionary("pack://application:,,,/OfficeSuite;component/loginwindowstyle.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/CommonStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/FileMenuStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/ReversibleRibbonButtonStyles.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/MainThinListBoxStyle.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Controls/Dialogs/Login/LoginStepsViews.xaml");
        base.AddDictionary("pack://application:,,,/commonDotNet;component/Controls/Dialogs/Login/TextBoxWithCommandStyle.xaml");
        base.AddDictionary("Themes/BasicStyles.xaml");
        base.AddDictionary("Themes/RecentFilesStyles.xaml");
        base.AddDictionary("Themes/SyncIssuesStyles.xaml");
        base.AddDictionary("Themes/SelectiveSyncStyles.xaml");
        base.AddDictionary("Themes/StatusBarStyle.xaml");
        base.AddDictionary("Themes/ImageTextStyle.xaml");
        base.AddDictionary("Login/Views/SetupDriveStepsViews.xaml");
        base.AddDictionary("Themes/WelcomeScreenStyle.xaml");
        base.AddDictionary("Themes/MultiplePlansStyle.xaml");
        base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/BulletItemControl/BulletItemControlStyle.xaml");
    }

    /// <summary>
    /// Theme colors come entirely from SynchronizerThemeColors for the requested theme, as
    /// key/value pairs.
    /// </summary>
    protected override KeyValuePair<string, uint>[] GetModuleThemeColors(ApplicationTheme applicationTheme)
    {
        return SynchronizerThemeColors.GetThemeColors(applicationTheme);
    }

    /// <summary>
    /// Returning null reports that there are no document theme colors; how that is handled is up to
    /// the base class.
    /// </summary>
    protected override KeyValuePair<string, uint>[] GetDocumentsThemeColors(ApplicationTheme applicationTheme)
    {
        return null;
    }

    /// <summary>
    /// An empty collection, so no extra themed dictionaries are added for any theme.
    /// </summary>
    protected override IEnumerable<ResourceDictionary> GetAdditionalModuleThemeResource(ApplicationTheme applicationTheme)
    {
        return [];
    }

    /// <summary>
    /// A new dictionary instance is created on every call, whatever theme is passed.
    /// </summary>
    protected override ResourceDictionary GetImageMonikersResourceDictionary(ApplicationTheme applicationTheme)
    {
        return new ImageMonikersResourceDictionary();
    }

    /// <summary>
    /// Explicit implementations forward to the base members of the same name, exposing them only
    /// through IApplicationResources.
    /// </summary>
    void IApplicationResources.ReloadThemeResources(ApplicationTheme applicationTheme)
    {
        ReloadThemeResources(applicationTheme);
    }

    void IApplicationResources.ReloadDocumentThemeResources(ApplicationTheme applicationTheme)
    {
        ReloadDocumentThemeResources(applicationTheme);
    }

    /// <summary>
    /// The element, theme and dictionary sources are passed through unchanged.
    /// </summary>
    void IApplicationResources.ReloadScopedThemeResources(FrameworkElement frameworkElement, ApplicationTheme applicationTheme, ThemedResourceDictionarySources themedScopedResourceDictionarySource)
    {
        ReloadScopedThemeResources(frameworkElement, applicationTheme, themedScopedResourceDictionarySource);
    }
}
