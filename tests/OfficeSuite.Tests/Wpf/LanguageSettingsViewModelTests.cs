using System.Linq;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.DialogServices;
using MiraLor.Localization;
using QuareFen.Logging;
using QuareFen.Wpf;
using Xunit;

namespace OfficeSuite.Tests.Wpf
{
    /// <summary>
    /// The settings' language choice: the current language is the stored code's (in any case), and a
    /// chosen language that the store takes asks for a restart, one it refuses does not.
    /// </summary>
    public class LanguageSettingsViewModelTests
    {
        [Fact]
        public void ChosenLanguageIsStoredAndOnlyAStoredOneAsksForARestart()
        {
            var store = new Store { Current = new DisplayLanguageDetails("German", "DE-de") };
            var messages = new MessageBoxes();
            var viewModel = new StaticLanguageSettingsViewModel(store, messages, new UILanguageDefinitions(), new NullLogger());

            Assert.Equal("de-DE", viewModel.CurrentLanguage.LangCode);

            DisplayLanguageDetails french = viewModel.Languages.First(l => l.LangCode == "fr-FR");
            viewModel.TryChangeCurrentLanguageCommand.Execute(french);
            Assert.Same(french, store.Current);
            Assert.Equal(1, messages.Shown);

            store.Refuse = true;
            viewModel.TryChangeCurrentLanguageCommand.Execute(viewModel.Languages.First(l => l.LangCode == "it-IT"));
            Assert.Same(french, store.Current);
            Assert.Equal(1, messages.Shown);
        }

        private sealed class Store : IUILanguageStore
        {
            public DisplayLanguageDetails Current { get; set; }

            public bool Refuse { get; set; }

            public DisplayLanguageDetails GetLanguage() => Current;

            public bool SetLanguage(DisplayLanguageDetails language)
            {
                if (Refuse)
                {
                    return false;
                }

                Current = language;
                return true;
            }
        }

        private sealed class MessageBoxes : IMessageBoxDialogService
        {
            public int Shown { get; private set; }

            public void ShowMessageBox(string message, string title) => Shown++;

            public GaldeTixResult ShowMessageBox(string message, string title, GaldeTixButton button, GaldeTixImage icon) => default;

            public GaldeTixResult ShowMessageBox(string message, string title, GaldeTixImage icon, string defaultButton, string cancelButton = null, string middleButton = null) => default;

            public void ShowErrorMessage(string message, string title)
            {
            }

            public void ShowGenericError()
            {
            }
        }
    }
}
