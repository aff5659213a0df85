/*
 * Settings dialog whose title comes from a localized format string filled with the localized short
 * application name. When a button is clicked and it is Yes, the dialog runs the view model's
 * SaveChangesCommand if that command can execute. Every button then closes the window, so other
 * buttons close without saving. GetResult reports false in every case.
 */
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Organizer.App.ViewModels.ApplicationSettings;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ApplicationSettingsWindow.xaml
    /// </summary>
    public partial class ApplicationSettingsWindow : DialogWindow
    {
        /// <summary>
        /// The parameterless constructor resolves the localization service from the service
        /// locator, so the locator must be configured before this window is created.
        /// </summary>
        public ApplicationSettingsWindow()
            : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalizationService>())
        { }

        public ApplicationSettingsWindow(
            ILocalizationService localizationService)
        {
            // The localized preferences text is used as a composite format string whose
            // placeholder receives the short application name.
            Title = String.Format(
                localizationService.Localize("FileMenuSettings_CurrentApp_Preferences"),
                localizationService.Localize("MailShortApplicationName")
            );

            InitializeComponent();
        }

        public override object GetResult()
        {
            // The result is false whichever button was pressed.
            return false;
        }

        protected override void OnButtonClicked(object messageBoxResult)
        {
            // The unboxing cast throws if the argument is not a boxed MessageBoxResult.
            if ((MessageBoxResult)messageBoxResult == MessageBoxResult.Yes)
            {
                // DataContext must be an ApplicationSettingsViewModel, or this cast throws
                // InvalidCastException.
                var viewModel = (ApplicationSettingsViewModel)DataContext;

                if (viewModel.SaveChangesCommand.CanExecute(null))
                {
                    viewModel.SaveChangesCommand.Execute(null);
                }
            }

            // Runs for every button, after the optional save.
            Close();
        }
    }
}
