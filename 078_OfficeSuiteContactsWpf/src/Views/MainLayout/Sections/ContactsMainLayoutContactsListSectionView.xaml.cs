/*
 * Code-behind for the contacts list section that turns interaction requests from a
 * ContactsShellViewModel data context into opened windows. The constructor hooks
 * DataContextChanged, whose handler moves the three Raised subscriptions from the old shell to the
 * new one, so only the current shell's requests reach this view. Each handler resolves its service
 * or factory from the global ServiceLocator when the request arrives, shows the window, then calls
 * the request's callback with null.
 */
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using QuareFen.Wpf.InteractionRequest;
using UserControl = System.Windows.Controls.UserControl;

namespace OfficeSuite.Contacts.Wpf.Views.MainLayout.Sections
{
    /// <summary>
    /// Interaction logic for ContactsMainLayoutContactsListSectionView.xaml
    /// </summary>
    public partial class ContactsMainLayoutContactsListSectionView : UserControl
    {
        public ContactsMainLayoutContactsListSectionView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// The contacts shell's requests for a new contact or group open their creator windows, in the folder and
        /// account that the request names, else in the first folder that takes one; its request for the address book
        /// opens the address book window.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the replaced shell stops it from opening windows through this view and
            // stops its events from keeping this control referenced.
            if (e.OldValue is ContactsShellViewModel oldShell)
            {
                oldShell.CreateContactInteraction.Raised -= OnCreateContactRequested;
                oldShell.CreateGroupInteraction.Raised -= OnCreateGroupRequested;
                oldShell.ShowAddressbookWindowInteraction.Raised -= OnShowAddressbookRequested;
            }

            if (e.NewValue is ContactsShellViewModel shell)
            {
                shell.CreateContactInteraction.Raised += OnCreateContactRequested;
                shell.CreateGroupInteraction.Raised += OnCreateGroupRequested;
                shell.ShowAddressbookWindowInteraction.Raised += OnShowAddressbookRequested;
            }
        }

        private void OnCreateContactRequested(object sender, InteractionRequestedEventArgs<object> e)
        {
            var contactWindowService = ServiceLocator.Current.GetInstance<IContactWindowService>();
            // The folder-and-account overload is used only when the context is a
            // CreateContactNotification with both Account and FolderId set. A null context,
            // another type, or either value null falls back to the parameterless overload.
            // FolderId is a nullable value, hence .Value.
            if (e.Context is CreateContactNotification { Account: not null, FolderId: not null } notification)
            {
                contactWindowService.ShowCreatorWindow(notification.FolderId.Value, notification.Account);
            }
            else
            {
                contactWindowService.ShowCreatorWindow();
            }

            e.Callback(null);
        }

        private void OnCreateGroupRequested(object sender, InteractionRequestedEventArgs<object> e)
        {
            var groupWindowService = ServiceLocator.Current.GetInstance<IGroupWindowService>();
            // Same rule as for contacts: both Account and FolderId must be non-null before they
            // are passed on.
            if (e.Context is CreateGroupNotification { Account: not null, FolderId: not null } notification)
            {
                groupWindowService.ShowCreatorWindow(notification.FolderId.Value, notification.Account);
            }
            else
            {
                groupWindowService.ShowCreatorWindow();
            }

            e.Callback(null);
        }

        private void OnShowAddressbookRequested(object sender, InteractionRequestedEventArgs<object> e)
        {
            var window = ServiceLocator.Current.GetInstance<IContactWindowFactory>().CreateAddressbookWindow();
            window.DataContext = ServiceLocator.Current.GetInstance<AddressbookViewModel>();
            // Making the hosting window the owner ties the address book to it; Window.GetWindow
            // returns null when this control is not inside a window.
            window.Owner = Window.GetWindow(this);
            // Show is modeless, so the callback below completes the request as soon as the window
            // opens, not when it closes.
            window.Show();
            e.Callback(null);
        }
    }
}
