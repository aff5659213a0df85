/*
 * Opens contact windows for viewing, editing or creating a contact, and for a contact parsed from
 * a vCard string. Each entry point resolves a contacts account from the application and finds or
 * builds a Contact. It then goes through CreateContactWindowViewModel, which wraps the contact in
 * a contact view model and then a window view model, before ShowContactWindow creates and shows
 * the window. Editing is allowed from the folder's CanManipulate result, or false when no folder
 * is found. When no usable folder exists for a new contact, the account migration dialog opens
 * instead.
 */
using System;
using System.Linq;
using System.Windows;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using OfficeSuite.Contacts.Wpf.Windows;

namespace OfficeSuite.Contacts.Wpf.WindowServices
{
    internal class ContactWindowService : IContactWindowService, IVCardViewer
    {
        private readonly IApplication application;
        private readonly Func<Account, Contact, bool, IContactViewModel> contactViewModelFactory;
        private readonly Func<IContactViewModel, ContactWindowViewModelSettings, ContactWindowViewModel> contactWindowViewModelFactory;
        private readonly IContactsAccountMigrationWindowService contactsAccountMigrationWindowService;
        /// <summary>
        /// Wrapped in Lazy so the window factory is only built on the first ShowContactWindow call.
        /// </summary>
        private readonly Lazy<IContactWindowFactory> contactWindowFactory;

        public ContactWindowService(
            IApplication application,
            Func<Account, Contact, bool, IContactViewModel> contactViewModelFactory,
            Func<IContactViewModel, ContactWindowViewModelSettings, ContactWindowViewModel> contactWindowViewModelFactory,
            IContactsAccountMigrationWindowService contactsAccountMigrationWindowService,
            Lazy<IContactWindowFactory> contactWindowFactory)
        {
            this.application = application;
            this.contactViewModelFactory = contactViewModelFactory;
            this.contactWindowViewModelFactory = contactWindowViewModelFactory;
            this.contactsAccountMigrationWindowService = contactsAccountMigrationWindowService;
            this.contactWindowFactory = contactWindowFactory;
        }

        /// <summary>
        /// Shows nothing when the account has no contacts account or the id matches no contact; a
        /// contact whose folder is not found opens read-only.
        /// </summary>
        public void ShowEditorWindow(ulong contactId, Account account)
        {
            var contactsAccount = this.application.GetAccount<IContactsAccount>(account);

            var contact = contactsAccount?.Contacts.GetContactById(contactId);
            var contactFolder = contact != null ? contactsAccount.Folders.GetFolder(contact.FolderId) : null;

            if (contact != null)
            {
                var contactWindowViewModel = this.CreateContactWindowViewModel(account, contact, contactFolder?.CanManipulate() ?? false);
                this.ShowContactWindow(contactWindowViewModel);
            }
        }

        /// <summary>
        /// Only the first contact parsed from the vCard is shown, and an empty result shows
        /// nothing. The contact is moved into the default folder when there is one; otherwise its
        /// FolderId stays as parsed and the window opens read-only.
        /// </summary>
        public void Show(Account account, string vcardString, Window parentWindow)
        {
            var contactsAccount = this.application.GetAccount<IContactsAccount>(account);
            if (contactsAccount != null)
            {
                var contact = contactsAccount.ContactsDeserializer.Deserialize(vcardString).FirstOrDefault();
                if (contact != null)
                {
                    var folder = contactsAccount?.Folders.GetDefaultFolder();
                    if (folder != null)
                    {
                        contact.FolderId = folder.Id;
                    }

                    var contactWindowViewModel = this.CreateContactWindowViewModel(account, contact, folder?.CanManipulate() ?? false);
                    this.ShowContactWindow(contactWindowViewModel, parentWindow);
                }
            }
        }

        /// <summary>
        /// Uses the first non-temporary account with a default folder; if none has one, the
        /// migration dialog is shown in place of the editor.
        /// </summary>
        public void ShowCreatorWindow()
        {
            var (account, folder) = GetFirstValidFolder();
            if (folder != null)
            {
                ShowCreatorWindow(folder.Id, account);
            }
            else
            {
                this.contactsAccountMigrationWindowService.ShowDialog();
            }
        }

        /// <summary>
        /// Pre-fills the name and first e-mail address; does nothing when the account has no
        /// default folder.
        /// </summary>
        public void ShowCreatorWindow(Account account, string email, string displayName)
        {
            var contactsAccount = this.application.GetAccount<IContactsAccount>(account);
            var folder = contactsAccount?.Folders.GetDefaultFolder();
            if (folder != null)
            {
                var contact = new Contact { FolderId = folder.Id };

                var contactWindowViewModel = this.CreateContactWindowViewModel(contactsAccount.Account, contact, folder.CanManipulate());
                contactWindowViewModel.Contact.FullName = displayName;
                // Indexing entry 0 requires the new contact's view model to already hold at least
                // one e-mail entry.
                contactWindowViewModel.Contact.Emails[0].Email = email;
                this.ShowContactWindow(contactWindowViewModel);
            }
        }

        /// <summary>
        /// Opens the new contact as editable without asking the folder for its CanManipulate
        /// result.
        /// </summary>
        public void ShowCreatorWindow(ulong folderId, Account account)
        {
            var contact = new Contact { FolderId = folderId };
            var contactWindowViewModel = this.CreateContactWindowViewModel(account, contact, true);
            this.ShowContactWindow(contactWindowViewModel);
        }

        private void ShowContactWindow(ContactWindowViewModel viewModel, Window parentWindow = null)
        {
            var window = this.contactWindowFactory.Value.CreateContactWindow();

            window.DataContext = viewModel;
            window.Show();

            // Offsets the window 20 right of and below a parent other than the main window,
            // resetting an edge to 50 when it lands more than 300 past the main window's edge.
            // Example: parent Left 400 and main Left 0 give 420, which exceeds 300, so Left
            // becomes 50. This runs after Show, so the window moves once it is visible.
            if (parentWindow is not null && parentWindow != Application.Current.MainWindow)
            {
                window.Left = parentWindow.Left + 20;
                window.Top = parentWindow.Top + 20;

                if (window.Left > Application.Current.MainWindow.Left + 300)
                {
                    window.Left = 50;
                }

                if (window.Top > Application.Current.MainWindow.Top + 300)
                {
                    window.Top = 50;
                }
            }
        }

        /// <summary>
        /// canEdit is handed to the contact view model factory, whose result the window view model
        /// then wraps.
        /// </summary>
        private ContactWindowViewModel CreateContactWindowViewModel(Account account, Contact contact, bool canEdit)
        {
            var contactViewModel = this.contactViewModelFactory(account, contact, canEdit);
            // Contacts opened by this service need no e-mail address.
            return this.contactWindowViewModelFactory(contactViewModel, new ContactWindowViewModelSettings(isEmailRequired: false));
        }

        /// <summary>
        /// Accounts are tried in the order GetAccounts returns them; (null, null) means no
        /// non-temporary account has a default folder.
        /// </summary>
        private (Account Account, Folder Folder) GetFirstValidFolder()
        {
            foreach (var account in this.application.GetAccounts<IContactsAccount>().Where(a => !a.IsTemp))
            {
                var folder = account.Folders.GetDefaultFolder();
                if (folder != null)
                {
                    return (account.Account, folder);
                }
            }

            return (null, null);
        }
    }
}
