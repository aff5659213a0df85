/*
 * Builds the application preferences dialog. The parameterless constructor takes a localization
 * service from the global service locator and chains to the other constructor. That constructor
 * sets the title and loads the XAML. Once an ApplicationSettingsViewModel arrives as DataContext,
 * it hooks a close action to the view model's close request.
 */
using System.Windows;
using System.Windows.Controls;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ApplicationSettingsWindow.xaml
    /// </summary>
    public partial class ApplicationSettingsWindow : DialogWindow2
    {
        public ApplicationSettingsWindow()
            : this(CommonServiceLocator.ServiceLocator.Current.GetInstance<ILocalizationService>())
        {
        }

        public ApplicationSettingsWindow(ILocalizationService localizationService)
        {
            // The title combines a shared format string with the mail application's short name. It
            // is set before InitializeComponent, so a Title assigned in the XAML would replace it.
            this.Title = string.Format(SharedStrings.FileMenuSettings_CurrentApp_Preferences, InternationalStrings.MailShortApplicationName);

            InitializeComponent();
            // The window closes when its view model asks to.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is ViewModels.ApplicationSettings.ApplicationSettingsViewModel viewModel)
                {
                    var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
                    // The action is attached to this window so that it has a window to close. The
                    // trigger then runs it each time the view model's close interaction raises its
                    // Raised event.
                    closeWindowAction.Attach(this);
                    new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.CloseInteraction }.Actions.Add(closeWindowAction);
                }
            };
        }
    }
}
