using OfficeSuite.Contacts.Wpf.ViewModels.Groups;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.Windows
{
    /// <summary>
    /// The window of a group, whose view model GroupWindowService sets as its DataContext; the window manager tracks
    /// it among the windows that close asynchronously. It closes when its view model asks to.
    /// </summary>
    public partial class GroupWindow : OfficeSuiteAsyncClosableWindow
    {
        public GroupWindow()
        {
            InitializeComponent();
            // The group's confirmations (save, delete, its missing contacts) ask in message boxes; a new meeting with
            // its members opens the event creator.
            Views.InteractionTriggers.Follow<GroupViewModel>(this,
                (viewModel => viewModel.ConfirmSaveGroupInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }),
                (viewModel => viewModel.ConfirmDeleteGroupInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }),
                (viewModel => viewModel.ConfirmMissingContactsInteraction, new OfficeSuite.Organizer.Wpf.Actions.MissingContactDialogAction()),
                (viewModel => viewModel.ConfirmDeleteMissingContactsInteraction, new OfficeSuite.Organizer.Wpf.Actions.DeleteMissingContactDialogAction()),
                (viewModel => viewModel.CreateMeeting, Views.InteractionTriggers.CreateEventAction()),
                (viewModel => viewModel.CloseInteraction, new OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction()));
        }
    }
}
