/*
 * Opens modal dialogs used when building groups, owned by the currently active window. The address
 * book picker hides the virtual all-groups folder and narrows the list to contact entries that can
 * receive email. After the user confirms, it loads the stored contacts for the checked entries,
 * one query per account. The new-contact window returns its outcome as a Task that is already
 * finished when the method returns.
 */
using System.Linq;
using System.Windows;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Contacts.Wpf.Windows;
using OfficeSuite.Contacts.Wpf.Windows.GroupDialogs;
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using QuareFen.Wpf.Windows;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;

namespace OfficeSuite.Contacts.Wpf.WindowServices;

internal class GroupDialogsService : IGroupDialogsService
{
    #region Constructors

    public GroupDialogsService(Func<AddressbookDialogViewModel> addressbookDialogViewModelFactory,
        Func<Account, Contact, bool, IContactViewModel> contactViewModelFactory,
        IAggregateContactsService contactsService,
        Func<IContactViewModel, ContactWindowViewModelSettings, ContactWindowViewModel> contactWindowViewModelFactory)
    {
        this.addressbookDialogViewModelFactory = addressbookDialogViewModelFactory;
        this.contactViewModelFactory = contactViewModelFactory;
        this.contactsService = contactsService;
        this.contactWindowViewModelFactory = contactWindowViewModelFactory;
    }

    #endregion

    #region Fields

    private readonly Func<AddressbookDialogViewModel> addressbookDialogViewModelFactory;

    private readonly Func<Account, Contact, bool, IContactViewModel> contactViewModelFactory;

    private readonly IAggregateContactsService contactsService;

    private readonly Func<IContactViewModel, ContactWindowViewModelSettings, ContactWindowViewModel>
        contactWindowViewModelFactory;

    #endregion

    #region Methods

    /// <summary>
    /// SingleOrDefault gives null when no window is active, which leaves the dialog without an
    /// owner, and it throws if more than one window reports IsActive.
    /// </summary>
    static private Window Owner => Application.Current.Windows.OfType<Window>()
        .SingleOrDefault(x => x.IsActive);

    public IEnumerable<KeyValuePair<Account, Contact>> ShowAddressbook()
    {
        var vm = addressbookDialogViewModelFactory();
        vm.Folders.Remove(FolderViewModel.AllGroups); // we do not want this virtual folder to appear
        // The existing filter is captured first so the new predicate chains with it. An entry must
        // be a contact entry, be able to receive email, and pass the original filter, so group
        // entries never show.
        var defaultFilter = vm.Entries.Filter;
        vm.Entries.Filter = entry =>
            entry is ContactEntryViewModel contactEntry
            && contactEntry.CanReceiveEmail
            && defaultFilter(entry);

        var window = new AddressbookDialogWindow(vm, Owner, false);

        var dialogResult = window.ShowDialog();

        var result = new List<KeyValuePair<Account, Contact>>();

        // Any dialog result other than true, such as Cancel or closing the window, returns an
        // empty list.
        if (dialogResult == true)
            foreach (var addressbookEntriesGroup in vm.Entries.SourceCollection.Cast<AddressbookEntryViewModel>()
                         .Where(entry => entry.IsChecked)
                         .GroupBy(x => x.Account))
            {
                var account = addressbookEntriesGroup.Key;

                // Only the IDs of one account's checked entries are sent, so the contacts service
                // is called once per account.
                var entryIds = addressbookEntriesGroup
                    .Select(c => c.Id)
                    .ToList();

                foreach (var contact in contactsService
                             .GetContacts(entryIds, account)
                             .ToList())
                    result.Add(new KeyValuePair<Account, Contact>(account, contact));
            }

        return result;
    }

    public Task<IContactViewModel> ShowNewContactWindow(ulong folderId, Account account)
    {
        // The new contact only has its target folder set; nothing is stored at this point.
        var contact = new Contact { FolderId = folderId };
        var contactViewModel = contactViewModelFactory(account, contact, true);

        var contactWindowViewModel =
            contactWindowViewModelFactory(contactViewModel, new ContactWindowViewModelSettings(true));

        var window = new ContactWindow
        {
            DataContext = contactWindowViewModel,
            Owner = Owner,
            ShowInTaskbar = false
        };

        RibbonBarDecorator.SetContent(window, new AddNewContactToGroupRibbonBarView());

        var tcs = new TaskCompletionSource<IContactViewModel>();

        window.Closed += (o, a) =>
        {
            // An Id that is still 0 after the window closes is taken to mean the contact was not
            // saved, so the task result is null.
            var result = contactViewModel.Id != 0
                ? contactViewModel
                : null;

            tcs.SetResult(result);
        };

        // ShowDialog blocks until the window closes, so the Closed handler has already set the
        // result and the returned task is complete.
        window.ShowDialog();

        return tcs.Task;
    }

    #endregion
}
