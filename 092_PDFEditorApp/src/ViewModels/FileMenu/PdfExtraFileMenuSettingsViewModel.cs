/*
 * Extends the base file-menu settings with a PDF Extra preferences page. The constructor forwards
 * both option flags to the base class, and GenerateOptions takes the base option list and appends
 * one PdfExtraPreferencesViewModel at its end.
 */
using System.Collections.ObjectModel;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Localization;
using PDFCommon.ViewModels.FileMenu.Settings;

namespace PDFEditorApp.ViewModels.FileMenu;

/// <summary>
/// View model of the settings view
/// </summary>
public class PdfExtraFileMenuSettingsViewModel : FileMenuSettingsViewModel
{
    /// <summary>
    /// Constructor
    /// </summary>
    public PdfExtraFileMenuSettingsViewModel(bool enableUpdateOptions, bool enableReceiveNotificationsOption)
        : base(enableUpdateOptions, enableReceiveNotificationsOption)
    {
    }

    /// <inheritdoc />
    protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
    {
        var options = base.GenerateOptions();

        // Added last, so it appears after every option the base class generates.
        options.Add(new PdfExtraPreferencesViewModel(
            LocalizersRegistry.Localize("PDFExtraShortApplicationName"),
            "PDFExtraPreferences"));

        return options;
    }

}
