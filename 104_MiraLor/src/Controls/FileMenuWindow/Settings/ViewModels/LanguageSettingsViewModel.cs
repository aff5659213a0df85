/*
 * Abstract base for the language picker. It exposes every defined language, resolves the current
 * one from the language store, and runs language changes through a command. A change that starts
 * while another is still running is ignored. Subclasses decide how a change is applied by
 * implementing ChangeCurrentLanguage.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf;
using QuareFen.Wpf.InteractionRequest;
using MiraLor.Dialogs.ViewModels.LanguageChange;
using MiraLor.Localization;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels
{
    public abstract class LanguageSettingsViewModel : BindableBase, ILanguageSettingsViewModel
    {
        protected readonly IUILanguageStore languageStore;
        /// <summary>
        /// True while a change is being awaited; it guards against re-entry.
        /// </summary>
        private bool isWithinSelectionChanged;

        public InteractionRequest<LanguageChangeViewModel> ShowLanguageChange
        {
            get;
        } = new InteractionRequest<LanguageChangeViewModel>();

        public LanguageSettingsViewModel(IUILanguageStore languageStore, Localization.UILanguageDefinitions languageDefintions, ILogger logger)
        {
            this.languageStore = languageStore;

            Languages = languageDefintions.AllLanguages;
            // The command's task is not awaited; it is passed to Forget along with the logger.
            TryChangeCurrentLanguageCommand = new DelegateCommand<DisplayLanguageDetails>(
                x => TryChangeCurrentLanguage(x).Forget(logger));
        }

        public DisplayLanguageDetails CurrentLanguage
        {
            get
            {
                string currentLanguageCode = this.languageStore.GetLanguage().LangCode;
                // The match ignores case, so "EN-us" matches "en-US". First throws if the stored
                // code is missing from Languages.
                return Languages.First(l => string.Equals(l.LangCode, currentLanguageCode, System.StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public IEnumerable<DisplayLanguageDetails> Languages { get; private set; }

        public ICommand TryChangeCurrentLanguageCommand
        {
            get;
        }

        private async Task TryChangeCurrentLanguage(DisplayLanguageDetails selectedItem)
        {
            // A second selection that arrives while a change is running is dropped, not queued.
            // The finally block clears the flag even if the change throws.
            if (isWithinSelectionChanged == false)
            {
                isWithinSelectionChanged = true;
                try
                {
                    await ChangeCurrentLanguage(selectedItem);
                }
                finally
                {
                    isWithinSelectionChanged = false;
                }
            }
        }

        protected abstract Task ChangeCurrentLanguage(DisplayLanguageDetails language);
    }
}
