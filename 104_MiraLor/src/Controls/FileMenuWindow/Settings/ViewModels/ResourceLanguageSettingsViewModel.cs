/*
 * Language setting that shows a language-change view model before switching. The injected factory
 * builds the view model, and ShowLanguageChange awaits it.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf;
using MiraLor.Localization;
using MiraLor.Dialogs.ViewModels.LanguageChange;
using System;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class ResourceLanguageSettingsViewModel : LanguageSettingsViewModel
{
    private readonly Func<DisplayLanguageDetails, LanguageChangeViewModel> languageChangeViewModelFactory;

    public ResourceLanguageSettingsViewModel(
        IUILanguageStore languageStore,
        UILanguageDefinitions languageDefintions,
        Func<DisplayLanguageDetails, LanguageChangeViewModel> languageChangeViewModelFactory,
        ILogger logger)
        : base(languageStore, languageDefintions, logger)
    {
        this.languageChangeViewModelFactory = languageChangeViewModelFactory;
    }

    protected override async Task ChangeCurrentLanguage(DisplayLanguageDetails language)
    {
        var viewModel = languageChangeViewModelFactory.Invoke(language);
        // If the view model raises CloseAppRequestedBySystem, this handler also stores the new
        // language.
        viewModel.CloseAppRequestedBySystem += (s, e) => languageStore.SetLanguage(language);

        await ShowLanguageChange.RaiseAsync(viewModel);

        // When the dialog did not finish, raising the CurrentLanguage change makes a bound
        // selector re-read the unchanged language rather than keep the one that was picked.
        if (viewModel.Finished)
        {
            languageStore.SetLanguage(language);
        }
        else
        {
            RaisePropertyChanged(nameof(CurrentLanguage));
        }
    }
}
