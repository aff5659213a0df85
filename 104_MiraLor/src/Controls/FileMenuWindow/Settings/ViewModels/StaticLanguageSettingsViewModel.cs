/*
 * Language setting that stores the chosen language directly and shows a message box with the
 * system restart text under the language settings title when storing succeeds.
 */
using MiraLor.Dialogs.ViewModels.LanguageChange;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf;
using MiraLor.DialogServices;
using MiraLor.Localization;
using QuareFen.Localization.Resources;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class StaticLanguageSettingsViewModel : LanguageSettingsViewModel
{
    private readonly IMessageBoxDialogService messageBoxDialog;

    public StaticLanguageSettingsViewModel(
        IUILanguageStore languageStore,
        IMessageBoxDialogService messageBoxDialog,
        UILanguageDefinitions languageDefintions,
        ILogger logger)
        : base(languageStore, languageDefintions, logger)
    {
        this.messageBoxDialog = messageBoxDialog;
    }

    protected override Task ChangeCurrentLanguage(DisplayLanguageDetails language)
    {
        // The bool from SetLanguage decides whether the message appears, and nothing is shown when
        // it returns false. The work is synchronous, so a completed task is returned.
        if (languageStore.SetLanguage(language))
        {
            messageBoxDialog.ShowMessageBox(SharedStrings.miSettingsSystemRestart, SharedStrings.miSettingsLanguageSettings);
        }
        return Task.CompletedTask;
    }
}
