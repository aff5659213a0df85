/*
 * Backs the address book screen. It keeps one flat collection of contact and group entries from
 * every account and exposes it through a filtered, name-sorted view, alongside a folder list
 * headed by the All Contacts and All Groups pseudo-folders. The constructor fills the folders
 * synchronously, starts loading entries in the background, and subscribes weakly to application
 * events, so contact, group and account changes patch the collection in place rather than
 * reloading it. Changing the selected folder or the search text re-runs the view's filter.
 * Changing the selected entries re-queries the four commands, which open, delete, mail or invite
 * the selection through window services and interaction requests.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Extensions;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;

public class AddressbookViewModel : BindableBase
{
    private readonly IContactsApplication application;
    private readonly IAggregateContactsService contactsService;
    private readonly IContactWindowService contactWindowService;
    private readonly IGroupWindowService groupWindowService;
    private readonly IOrganizerComposeWindowService organizerComposeWindowService;
    private readonly OfficeSuite.Framework.ILogger logger;

    public InteractionRequest<Notification, MessageBoxResult> ConfirmDeleteContactInteraction { get; } = new();

    public ObservableCollection<FolderViewModel> Folders { get; } = [];

    /// <summary>
    /// Holds every loaded entry regardless of folder or search. The Entries view filters and sorts
    /// it, so code adds and removes items here and lets the view decide visibility.
    /// </summary>
    private readonly ObservableCollection<AddressbookEntryViewModel> entries = [];
    private FolderViewModel selectedFolder;
    /// <summary>
    /// Starts empty rather than null so the command predicates can run before the view ever sets a
    /// selection.
    /// </summary>
    private IReadOnlyCollection<AddressbookEntryViewModel> selectedEntries = [];
    private string? searchText;

    public InteractionRequest<CreateEventNotification> CreateMeeting { get; } = new();

    public AddressbookViewModel(
        IContactsApplication application,
        IAggregateContactsService contactsService,
        IContactWindowService contactWindowService,
        IGroupWindowService groupWindowService,
        IOrganizerComposeWindowService organizerComposeWindowService,
        OfficeSuite.Framework.ILogger logger)
    {
        this.application = application;
        this.contactsService = contactsService;
        this.contactWindowService = contactWindowService;
        this.groupWindowService = groupWindowService;
        this.organizerComposeWindowService = organizerComposeWindowService;
        this.logger = logger;

        OpenCommand = new DelegateCommand(OpenEntry, CanOpenEntry);
        DeleteCommand = new DelegateCommand(DeleteEntries, CanDeleteEntries);
        NewMessageCommand = new DelegateCommand(NewMessage, AnySelectedEntryCanReceiveEmail);
        NewMeetingCommand = new DelegateCommand(NewMeeting, AnySelectedEntryCanReceiveEmail);

        Folders.Add(FolderViewModel.AllContacts);
        Folders.Add(FolderViewModel.AllGroups);

        Folders.AddRange(contactsService.GetAllFolders());

        // Assigned to the field, not the property, because the setter refreshes Entries, which is
        // only created on the next line. The first folder is always AllContacts.
        selectedFolder = Folders.First();
        Entries = InitializeCollectionView();
        // Not awaited: the constructor returns with an empty list, and entries appear when the
        // load finishes.
        LoadEntriesAsync().Forget(logger);

        // Weak subscriptions let this view model be collected while the application object lives
        // on.
        WeakEventManager<IContactsApplication, ContactCreatedEventArgs>.AddHandler(application, nameof(IContactsApplication.ContactCreated), OnContactCreated);
        WeakEventManager<IContactsApplication, ContactUpdatedEventArgs>.AddHandler(application, nameof(IContactsApplication.ContactUpdated), OnContactUpdated);
        WeakEventManager<IContactsApplication, ContactDeletedEventArgs>.AddHandler(application, nameof(IContactsApplication.ContactDeleted), OnContactDeleted);

        WeakEventManager<IContactsApplication, GroupCreatedEventArgs>.AddHandler(application, nameof(IContactsApplication.GroupCreated), OnGroupCreated);
        WeakEventManager<IContactsApplication, GroupUpdatedEventArgs>.AddHandler(application, nameof(IContactsApplication.GroupUpdated), OnGroupUpdated);
        WeakEventManager<IContactsApplication, GroupDeletedEventArgs>.AddHandler(application, nameof(IContactsApplication.GroupDeleted), OnGroupDeleted);

        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountAdded), OnAccountAdded);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoving), OnAccountRemoving);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoved), OnAccountRemoved);
    }

    public FolderViewModel SelectedFolder
    {
        get
        {
            return selectedFolder;
        }
        set
        {
            // SetProperty returns false for the same folder, which skips the refresh. The three
            // notification properties are computed from SelectedFolder, so bindings must be told
            // to re-read them.
            if (SetProperty(ref selectedFolder, value))
            {
                RefreshEntries();
                Entries.MoveCurrentToFirst();

                RaisePropertyChanged(nameof(CreateContactNotification));
                RaisePropertyChanged(nameof(CreateEventNotification));
                RaisePropertyChanged(nameof(CreateGroupNotification));
            }
        }
    }

    public ICollectionView Entries { get; }

    /// <summary>
    /// The view refuses Refresh while an item is in an edit transaction and throws
    /// InvalidOperationException. The catch cancels that edit and retries once; a second failure is
    /// not caught.
    /// </summary>
    private void RefreshEntries()
    {
        try
        {
            Entries.Refresh();
        }
        catch (InvalidOperationException exception)
        {
            logger.LogError(exception);
            string propertyName = nameof(AddressbookViewModel) + "." + nameof(Entries) + "." + nameof(Entries.Refresh);

            logger.LogInfo($"{propertyName} Failed. Trying to cancel edit and retry.");
            ((IEditableCollectionView)Entries).CancelEdit();
            Entries.Refresh();
            logger.LogInfo($"{propertyName} Succeeded after cancel edit and retry.");
        }
    }

    private ICollectionView InitializeCollectionView()
    {
        ICollectionView collectionView = CollectionViewSource.GetDefaultView(entries);

        // Runs for each item on Refresh and on each add to entries. The folder test picks the
        // candidates, and the search text then narrows them.
        collectionView.Filter = (c) =>
        {
            bool isShown;
            var entry = (AddressbookEntryViewModel)c;

            if (SelectedFolder == FolderViewModel.AllContacts)
            {
                isShown = true;
            }
            else if (SelectedFolder == FolderViewModel.AllGroups)
            {
                isShown = entry is GroupEntryViewModel;
            }
            else
            {
                // A real folder shows only entries with both the same account and the same folder
                // id, so equal folder ids in two accounts stay apart.
                isShown = entry.Account == SelectedFolder.Account && entry.FolderId == SelectedFolder.FolderId;
            }

            if (isShown)
            {
                isShown = EntryContainsSearchText(entry);
            }

            return isShown;
        };

        // The sort also places entries added later by the event handlers at their sorted position.
        collectionView.SortDescriptions.Add(new SortDescription(nameof(AddressbookEntryViewModel.DisplayName), ListSortDirection.Ascending));

        return collectionView;
    }

    private bool EntryContainsSearchText(AddressbookEntryViewModel entry)
    {
        // Null, empty or whitespace search text matches everything. Otherwise Email or DisplayName
        // must contain the text, ignoring case: searching "ann" matches DisplayName "Joanna",
        // because IndexOf returns 2.
        if (!string.IsNullOrWhiteSpace(SearchText))
        {
#pragma warning disable CA1862
            // Suppress CA1862 because Framework doesn't support Span and ignoreCase simultaneously.
            bool nameMatchesSearch = entry.Email?.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0;
            // A null DisplayName here, like a null Email above, makes the lifted comparison false,
            // so that field simply doesn't match.
            nameMatchesSearch = nameMatchesSearch || entry.DisplayName?.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0;
#pragma warning restore CA1862

            if (!nameMatchesSearch)
            {
                return false;
            }
        }

        return true;
    }

    private async Task LoadEntriesAsync()
    {
        // Batches are gathered here first so that a failure part way through discards all of them;
        // entries then receives either everything or nothing.
        var allEntries = new List<AddressbookEntryViewModel>();

        try
        {
            await foreach (var entries in contactsService.GetAllEntries())
            {
                allEntries.AddRange(entries);
            }
        }
        catch (Exception exception)
        {
            allEntries.Clear();
            logger.LogError(exception);
        }

        // Once loading ends, successful or not, the first item becomes current and FocusGridEvent
        // is raised for its listeners.
        entries.AddRange(allEntries);
        Entries.MoveCurrentToFirst();
        FocusGridEvent?.Invoke(this, EventArgs.Empty);
    }

    public IReadOnlyCollection<AddressbookEntryViewModel> SelectedEntries
    {
        get
        {
            return selectedEntries;
        }
        set
        {
            // Each command's CanExecute reads selectedEntries, so every command is re-queried
            // whenever a different collection is assigned.
            if (SetProperty(ref selectedEntries, value))
            {
                OpenCommand.RaiseCanExecuteChanged();
                DeleteCommand.RaiseCanExecuteChanged();
                NewMessageCommand.RaiseCanExecuteChanged();
                NewMeetingCommand.RaiseCanExecuteChanged();
            }
        }
    }

    private bool AnySelectedEntryCanReceiveEmail()
    {
        // Shared by NewMessageCommand and NewMeetingCommand. One mailable entry in the selection
        // is enough, and both handlers skip the entries that cannot receive email.
        return selectedEntries.Any(e => e.CanReceiveEmail);
    }

    public string? SearchText
    {
        get
        {
            return searchText;
        }
        set
        {
            if (SetProperty(ref searchText, value))
            {
                RefreshEntries();
                Entries.MoveCurrentToFirst();
            }
        }
    }

    public DelegateCommand OpenCommand { get; }

    protected virtual void OpenEntry()
    {
        try
        {
            // Single throws unless exactly one entry is selected; CanOpenEntry normally prevents
            // this, and otherwise the catch logs it. Entries of any other subtype fall through the
            // switch and open nothing.
            var contact = selectedEntries.Single();

            switch (contact)
            {
                case ContactEntryViewModel:
                    contactWindowService.ShowEditorWindow(contact.Id, contact.Account);
                    break;
                case GroupEntryViewModel:
                    groupWindowService.ShowEditorWindow(contact.Id, contact.Account);
                    break;
            }
        }
        catch (Exception exception)
        {
            logger.LogError(exception);
        }
    }

    protected virtual bool CanOpenEntry()
    {
        return selectedEntries.Count == 1;
    }

    public CreateContactNotification CreateContactNotification
    {
        get
        {
            var result = new CreateContactNotification();

            // Folder and account are pre-filled only for a folder that allows changes; otherwise
            // the notification keeps its defaults.
            if (SelectedFolder.CanManipulate)
            {
                result.FolderId = SelectedFolder.FolderId;
                result.Account = SelectedFolder.Account;
            }

            return result;
        }
    }

    public CreateGroupNotification CreateGroupNotification
    {
        get
        {
            var result = new CreateGroupNotification();

            if (SelectedFolder.CanManipulate)
            {
                result.FolderId = SelectedFolder.FolderId;
                result.Account = SelectedFolder.Account;
            }

            return result;
        }
    }

    public DelegateCommand DeleteCommand { get; }

    private void DeleteEntries()
    {
        DeleteEntriesAsync().Forget(logger);
    }

    private async Task DeleteEntriesAsync()
    {
        var notification = new Notification(InternationalStrings.OSM_DialogCaption, OfficeStrings.OSM_Contacts_DeleteContactsMessage);

        // selectedEntries is read after the dialog closes, so the deletion covers the selection at
        // that moment. Any answer other than Yes deletes nothing.
        MessageBoxResult result = await ConfirmDeleteContactInteraction.RaiseAsync(notification);

        if (result == MessageBoxResult.Yes)
        {
            contactsService.DeleteEntries(selectedEntries);
        }
    }

    private bool CanDeleteEntries()
    {
        // The Any check is needed because All returns true for an empty selection. A single
        // read-only entry disables delete for the whole selection.
        return selectedEntries.Any() && selectedEntries.All(c => c.CanEdit);
    }

    public DelegateCommand NewMessageCommand { get; }

    private void NewMessage()
    {
        try
        {
            // The query is deferred, so the projection runs when To is enumerated. Groups become
            // EmailAddressGroup carrying account and id; other entries become EmailAddress with
            // Email passed through TrimStart("mailto:"). Selecting one contact and one group
            // yields one of each.
            IEnumerable<IEmailAddress> recipients = selectedEntries.Where(e => e.CanReceiveEmail).Select<AddressbookEntryViewModel, IEmailAddress>(e =>
            {
                switch (e)
                {
                    case GroupEntryViewModel:
                        return new EmailAddressGroup
                        {
                            Account = e.Account,
                            GroupId = e.Id,
                            Name = e.DisplayName
                        };
                    default:
                        return new EmailAddress()
                        {
                            Address = e.Email.TrimStart("mailto:"),
                            Name = e.DisplayName
                        };
                }
            });

            var emailData = new EmailData
            {
                To = recipients,
            };

            // The account comes from the first selected entry, even if that entry was filtered out
            // above. First throws on an empty selection, and the catch logs it.
            organizerComposeWindowService.ComposeNewMail(emailData, selectedEntries.First().Account);
        }
        catch (Exception exception)
        {
            logger.LogError(exception);
        }
    }

    /// <summary>
    /// A new object is built on every read, so each read gets a fresh window: read at 10:00, it
    /// spans 10:00 to 10:30. The SelectedFolder setter raises a change for this property, so the
    /// account follows the folder.
    /// </summary>
    public CreateEventNotification CreateEventNotification => new()
    {
        StartDate = DateTime.Now,
        EndDate = DateTime.Now.AddMinutes(30),
        Account = SelectedFolder.Account,
    };

    public DelegateCommand NewMeetingCommand { get; }

    private void NewMeeting()
    {
        // Attendees keep only mailable entries, typed Group for group entries and Email otherwise.
        // Unlike NewMessage, the account comes from the selected folder. DateTime.Now is read
        // twice, so the end can fall a few ticks past 30 minutes.
        CreateEventNotification notification = new()
        {
            StartDate = DateTime.Now,
            EndDate = DateTime.Now.AddMinutes(30),
            Attendees = selectedEntries.Where(e => e.CanReceiveEmail).Select(e => new AccountRecipient(e.Account, e.Id, RecipientSource.Contacts, e.DisplayName, e.Email?.TrimStart("mailto:"), e is GroupEntryViewModel ? RecipientType.Group : RecipientType.Email)),
            HasAttendees = true,
            Account = SelectedFolder.Account
        };

        CreateMeeting.RaiseAsync(notification).Forget(logger);
    }

    public event EventHandler FocusGridEvent;

    private void OnContactCreated(object sender, ContactCreatedEventArgs args)
    {
        // Added to the source list only; the view's filter and sort decide whether and where it
        // appears.
        var entry = contactsService.GetContactEntry(args.ContactId, args.Account);

        entries.Add(entry);
    }

    private void OnContactUpdated(object sender, ContactUpdatedEventArgs args)
    {
        // SingleOrDefault throws if two loaded entries share the same account and id.
        var entry = entries.OfType<ContactEntryViewModel>().SingleOrDefault(c => c.Account == args.Account && c.Id == args.ContactId);

        if (entry is not null)
        {
            var updatedEntry = contactsService.GetContactEntry(args.ContactId, args.Account);
            // Updating the existing instance keeps references held by the view and the selection
            // valid.
            entry.UpdateFrom(updatedEntry);
            HandleEntryEdited(entry);

            // An edited email address can change CanReceiveEmail, so the mail and meeting commands
            // are re-queried.
            NewMessageCommand.RaiseCanExecuteChanged();
            NewMeetingCommand.RaiseCanExecuteChanged();
        }
    }

    private void OnContactDeleted(object sender, ContactDeletedEventArgs args)
    {
        var entry = entries.OfType<ContactEntryViewModel>().SingleOrDefault(c => c.Id == args.ContactId && c.Account == args.Account);

        if (entry is not null)
        {
            // FocusGridEvent follows the removal, as it does after loading and after an edit.
            entries.Remove(entry);
            FocusGridEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    private void OnGroupCreated(object sender, GroupCreatedEventArgs args)
    {
        var entry = contactsService.GetGroupEntry(args.GroupId, args.Account);

        entries.Add(entry);
    }

    private void OnGroupUpdated(object sender, GroupUpdatedEventArgs args)
    {
        var entry = entries.OfType<GroupEntryViewModel>().SingleOrDefault(c => c.Id == args.GroupId && c.Account == args.Account);

        if (entry is not null)
        {
            var updatedEntry = contactsService.GetGroupEntry(args.GroupId, args.Account);
            entry.UpdateFrom(updatedEntry);
            HandleEntryEdited(entry);
        }
    }

    private void OnGroupDeleted(object sender, GroupDeletedEventArgs args)
    {
        var entry = entries.OfType<GroupEntryViewModel>().SingleOrDefault(c => c.Id == args.GroupId && c.Account == args.Account);

        if (entry is not null)
        {
            entries.Remove(entry);
            FocusGridEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The view filters an item when it is added or on Refresh, not when its properties change. If
    /// the edited entry now matches the search but is hidden, a full refresh brings it in. If it no
    /// longer matches but is visible, removing and re-adding it in entries re-runs the filter on
    /// that item alone, which drops it. Only the search test is repeated here, not the folder test.
    /// </summary>
    private void HandleEntryEdited(AddressbookEntryViewModel entry)
    {
        if (EntryContainsSearchText(entry) && !Entries.Contains(entry))
        {
            RefreshEntries();
        }
        else if (!EntryContainsSearchText(entry) && Entries.Contains(entry))
        {
            entries.Remove(entry);
            entries.Add(entry);
        }

        FocusGridEvent?.Invoke(this, EventArgs.Empty);
    }

    private void OnFolderCreated(object? sender, FolderCreated<IFolder> e)
    {
        // Only Folder instances raised by a contacts account are handled. Folders without a parent
        // id, and names that IsHiddenFromUiFolderName flags, are never listed.
        if (sender is IContactsAccount contactsAccount
            && e.Folder is Folder folder)
        {
            var parentFolderName = e.Folder.ParentFolderId.HasValue
                ? contactsAccount.Folders.GetFolder(e.Folder.ParentFolderId.Value).Name
                : null;

            if (parentFolderName is not null
                && !Extensions.FolderExtensions.IsHiddenFromUiFolderName(e.Folder.Name))
            {
                var newFolder = new FolderViewModel(e.Folder.Id, contactsAccount.Account, e.Folder.Name, parentFolderName, folder.CanManipulate());

                Folders.Add(newFolder);
            }
        }
    }

    private void OnAccountAdded(object? sender, AccountEventArgs e)
    {
        var contactsPlugin = application.GetAccount<IContactsAccount>(e.Account);

        if (contactsPlugin is not null)
        {
            // A strong subscription, unlike the constructor's weak ones, made only for accounts
            // announced through AccountAdded. OnAccountRemoving detaches it while the account can
            // still be looked up.
            contactsPlugin.FolderCreated += OnFolderCreated;
        }
    }

    private void OnAccountRemoving(object? sender, AccountEventArgs e)
    {
        var contactsPlugin = application.GetAccount<IContactsAccount>(e.Account);

        if (contactsPlugin is not null)
        {
            contactsPlugin.FolderCreated -= OnFolderCreated;
        }
    }

    private void OnAccountRemoved(object? sender, AccountEventArgs e)
    {
        // Entries are removed first, so the refresh or folder change below sees no rows from the
        // removed account.
        entries.RemoveAll(c => c.Account == e.Account);

        if (SelectedFolder == FolderViewModel.AllContacts || SelectedFolder == FolderViewModel.AllGroups)
        {
            RefreshEntries();
        }
        else if (SelectedFolder.Account == e.Account)
        {
            // Selection moves to AllContacts before the account's folders leave Folders, and the
            // setter refreshes the view.
            SelectedFolder = Folders.First();
        }

        Folders.RemoveAll(f => f.Account == e.Account);
    }
}
