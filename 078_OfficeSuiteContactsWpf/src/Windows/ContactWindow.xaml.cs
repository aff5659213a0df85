using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    /// <summary>
    /// The window of a contact, whose view model ContactWindowService sets as its DataContext; the window manager
    /// tracks it among the windows that close asynchronously. It closes when its view model asks to.
    /// </summary>
    public partial class ContactWindow : OfficeSuiteAsyncClosableWindow
    {
        public ContactWindow()
        {
            InitializeComponent();
            // The contact's confirmations and notices ask in message boxes; a new meeting with it opens the event
            // creator.
            Views.InteractionTriggers.Follow<ContactWindowViewModel>(this,
                (viewModel => viewModel.ConfirmSaveContactInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNoCancel }),
                (viewModel => viewModel.NotificationDialogInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction()),
                (viewModel => viewModel.ConfirmDeleteContactInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }),
                (viewModel => viewModel.CreateMeeting, Views.InteractionTriggers.CreateEventAction()),
                (viewModel => viewModel.CloseInteraction, new OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction()));
        }
    }
}
