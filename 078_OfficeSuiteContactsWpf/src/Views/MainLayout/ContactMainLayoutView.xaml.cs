using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
namespace OfficeSuite.Contacts.Wpf.Views.MainLayout
{
    /// <summary>
    /// Interaction logic for ContactMainLayoutView.xaml
    /// </summary>
    public partial class ContactMainLayoutView : UserControl
    {
        /// <summary>
        /// Main contact layout; all structure is defined in its XAML.
        /// </summary>
        public ContactMainLayoutView()
        {
            InitializeComponent();
            // A delete from the details pane asks first.
            InteractionTriggers.Follow<ViewModels.MainLayout.ContactDetailsViewModel>(this,
                (viewModel => viewModel.ConfirmationInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }));
        }
    }
}
