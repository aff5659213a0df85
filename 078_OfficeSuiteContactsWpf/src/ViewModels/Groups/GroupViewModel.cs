/*
 * Backs a window that edits one contact group: its name, notes, owning folder and member list. The
 * constructor takes a snapshot of the loaded group as a crystallized state. HasChanges compares a
 * fresh snapshot against it to decide whether saving, discarding, closing, composing mail or
 * creating a meeting must first ask the user. Command handlers start their async work without
 * awaiting it and pass the task to Forget with the logger, and each question to the user is raised
 * through an InteractionRequest property that the view answers. Saving loads or creates the stored
 * Group, fills it from this view model, saves it on a worker thread, then takes back the stored
 * ids and takes a new snapshot.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LocalizationResources = OfficeSuite.Localization.Resources.OfficeStrings;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Groups
{
    public class GroupViewModel : BindableBase, ICloseNotifiable, IGroupViewModel
    {
        private readonly IContactsApplication application;
        private readonly ILogger logger;
        private readonly IAggregateContactsService contactsService;
        private readonly WindowServices.IContactWindowService contactWindowService;
        private readonly IGroupDialogsService dialogsService;
        /// <summary>
        /// Wraps a stored GroupContact in a member view model; the constructor, AddMembers and
        /// CreateNewContactAsync all build members through it.
        /// </summary>
        private readonly Func<GroupContact, IGroupContactViewModel> groupContactViewModelFactory;
        private readonly IOrganizerComposeWindowService organizerComposeWindowService;

        /// <summary>
        /// Snapshot of the state last loaded or saved. HasChanges compares a new snapshot against
        /// it, PersistChanges replaces it after each save, and ShowMissingContactMessageBox patches
        /// one member in it.
        /// </summary>
        private GroupViewModelCrystallizedState crystallizedState;
        private FolderViewModel folder;
        private string name;
        private IGroupContactViewModel selectedContact;

        /// <summary>
        /// Raised by NewMeetingAsync without awaiting, carrying the prefilled meeting that
        /// addresses this group.
        /// </summary>
        public InteractionRequest<CreateEventNotification> CreateMeeting { get; } = new InteractionRequest<CreateEventNotification>();

        /// <summary>
        /// Answered by the view when the selected member's contact cannot be opened;
        /// AddToAddressbook and RemoveContact are handled, and any other answer leaves everything
        /// as it is.
        /// </summary>
        public InteractionRequest<Notification, MissingContactDialogResult> ConfirmMissingContactsInteraction { get; } =
            new InteractionRequest<Notification, MissingContactDialogResult>();

        /// <summary>
        /// Raised by UpdateAsync when some members could not be refreshed; only a Delete answer
        /// removes them.
        /// </summary>
        public InteractionRequest<Notification, DeleteMissingContactDialogResult> ConfirmDeleteMissingContactsInteraction { get; } =
            new InteractionRequest<Notification, DeleteMissingContactDialogResult>();

        /// <summary>
        /// Raised only after IsForceClosing has been set to true, so HandleWindowClosing skips its
        /// save prompt for that close.
        /// </summary>
        public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

        /// <summary>
        /// Shared by the empty-name prompt, the save-before-mail or meeting prompt and the closing
        /// prompt. A None answer counts as cancel in SaveAsync and HandleWindowClosing.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmSaveGroupInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// Delete confirmation; DiscardAsync raises this same request for its discard question.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> ConfirmDeleteGroupInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();

        public GroupViewModel(
            IContactsAccount contactsAccount,
            IContactsApplication application,
            Group group,
            ILogger logger,
            IAggregateContactsService contactsService,
            WindowServices.IContactWindowService contactWindowService,
            IGroupDialogsService dialogsService,
            Func<GroupContact, IGroupContactViewModel> groupContactViewModelFactory,
            IOrganizerComposeWindowService organizerComposeWindowService)
        {
            this.application = application;
            this.logger = logger;
            this.contactsService = contactsService;
            this.contactWindowService = contactWindowService;
            this.dialogsService = dialogsService;
            this.groupContactViewModelFactory = groupContactViewModelFactory;
            this.organizerComposeWindowService = organizerComposeWindowService;

            Id = group.Id;
            Name = group.Name;
            Notes = group.Notes;

            // Members are ordered by the member view models' own default comparison, because
            // OrderBy uses the element itself as the key; later additions go through InsertSorted.
            Contacts = new ObservableCollection<IGroupContactViewModel>(
                group.GroupContacts.Select(gc => groupContactViewModelFactory(gc)).OrderBy(c => c));
            Folders = new ObservableCollection<FolderViewModel>(contactsService.GetAllFolders());
            // Single requires exactly one folder that matches both the group's folder id and the
            // account; zero or several matches throw and the view model is not created.
            Folder = Folders.Single(f => f.FolderId == group.FolderId && f.Account == contactsAccount.Account);

            // Drops folders the user cannot change, but keeps the current one even when it is
            // read-only so the picker can still show it. Example: A (changeable), B (read-only,
            // current), C (read-only) leaves A and B.
            Folders.RemoveAll(f => !f.CanManipulate && f != Folder);

            AddMembersCommand = new DelegateCommand(AddMembers);
            CreateNewContactCommand = new DelegateCommand(CreateNewContact);
            RemoveContactCommand = new DelegateCommand<IGroupContactViewModel>(RemoveContact);

            SaveAndCloseCommand = new DelegateCommand(SaveAndClose);
            DeleteCommand = new DelegateCommand(Delete);
            DiscardCommand = new DelegateCommand(Discard);

            NewMessageCommand = new DelegateCommand(NewMessage);
            NewMeetingCommand = new DelegateCommand(NewMeeting);
            // The command can run only while a member is selected. Its can-execute state is
            // re-raised whenever SelectedContact changes.
            OpenContactCommand = new DelegateCommand(OpenContact, () => SelectedContact != null).ObservesProperty(() => SelectedContact);
            UpdateCommand = new DelegateCommand(Update);

            // Taken after every property is set, so a freshly opened group reports no changes.
            crystallizedState = new GroupViewModelCrystallizedState(this);

            // WeakEventManager subscriptions do not make the application hold this view model
            // alive.
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountAdded), OnAccountAdded);
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoving), OnAccountRemoving);
            System.Windows.WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoved), OnAccountRemoved);
        }

        /// <summary>
        /// Zero means the group is not stored yet (see IsNew); PersistChanges sets the stored id
        /// after a save.
        /// </summary>
        public ulong Id { get; private set; }

        public ObservableCollection<FolderViewModel> Folders { get; }

        public FolderViewModel Folder
        {
            get => folder;
            set => SetProperty(ref folder, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public string Notes { get; set; }

        /// <summary>
        /// Set to true just before CloseInteraction is raised, so HandleWindowClosing closes
        /// without prompting; HandleWindowClosing puts it back to false on every path.
        /// </summary>
        public bool IsForceClosing { get; internal set; }

        public ObservableCollection<IGroupContactViewModel> Contacts { get; }

        public IGroupContactViewModel SelectedContact
        {
            get => selectedContact;
            set => SetProperty(ref selectedContact, value);
        }

        #region AddMembersCommand

        public ICommand AddMembersCommand { get; }

        private void AddMembers()
        {
            try
            {
                // The result is enumerated as pairs whose Key is the account and whose Value is
                // the chosen contact.
                var addressbookViewModel = dialogsService.ShowAddressbook();

                // Skips picks that are already members, matching on contact id and account id
                // together; a contact with the same id in a different account is still added.
                var filteredContacts = addressbookViewModel.Where(
                    accountContact => Contacts.All(
                        c => c.ContactId != accountContact.Value.Id || c.ContactAccountId != accountContact.Key.Id));

                foreach (var contact in filteredContacts)
                {
                    // For an unsaved group Id is 0, so GroupId is 0 as well. ContactEmail is the
                    // first email, or null when the contact has no emails or a null list.
                    var groupContact = new GroupContact
                    {
                        Contact = contact.Value,
                        ContactAccountId = contact.Key.Id,
                        ContactDisplayName = contact.Value.DisplayName,
                        ContactEmail = contact.Value.Emails?.FirstOrDefault()?.Email,
                        ContactId = contact.Value.Id,
                        ContactTitle = contact.Value.Title,
                        ContactOrganization = contact.Value.Organization,
                        GroupId = Id
                    };

                    var groupContactViewModel = groupContactViewModelFactory(groupContact);
                    Contacts.InsertSorted(groupContactViewModel);
                }
            }
            catch (Exception exception)
            {
                // Members inserted before a failure stay in the list; the exception is only
                // logged.
                logger.LogError(exception);
            }
        }
        #endregion

        #region CreateNewContacfCommand

        public ICommand CreateNewContactCommand { get; }

        private void CreateNewContact()
        {
            CreateNewContactAsync().Forget(logger);
        }

        private async Task CreateNewContactAsync()
        {
            // The new contact is placed in the group's current folder and account; a null result
            // means no member is added.
            var newContactViewModel = await dialogsService.ShowNewContactWindow(
                Folder.FolderId,
                Folder.Account);

            if (newContactViewModel != null)
            {
                // The contact is read back from the service so the member takes the fields as they
                // were saved.
                var contact = contactsService.GetContact(newContactViewModel.Id, newContactViewModel.Account);

                var groupContact = new GroupContact
                {
                    Contact = contact,
                    ContactAccountId = newContactViewModel.Account.Id,
                    ContactDisplayName = contact.DisplayName,
                    ContactEmail = contact.Emails?.FirstOrDefault()?.Email,
                    ContactId = contact.Id,
                    ContactTitle = contact.Title,
                    ContactOrganization = contact.Organization,
                    GroupId = Id
                };

                var groupContactViewModel = groupContactViewModelFactory(groupContact);
                Contacts.InsertSorted(groupContactViewModel);
            }
        }
        #endregion

        #region RemoveContactCommand

        public DelegateCommand<IGroupContactViewModel> RemoveContactCommand { get; }

        /// <summary>
        /// Removes a member and, if it was the selected one, selects its neighbour. Example:
        /// [A,B,C] with C selected removes index 2, count becomes 2, index drops to 1, B is
        /// selected. [A] with A selected gives index -1 and clears the selection. A member that is
        /// not in the list gives IndexOf -1, RemoveAt throws, and the exception is logged.
        /// </summary>
        private void RemoveContact(IGroupContactViewModel contact)
        {
            try
            {
                var deleteSelected = contact == SelectedContact;

                var index = Contacts.IndexOf(contact);
                Contacts.RemoveAt(index);

                if (deleteSelected)
                {
                    if (index >= Contacts.Count)
                    {
                        index--;
                    }

                    if (index >= 0)
                    {
                        SelectedContact = Contacts[index];
                    }
                    else
                    {
                        SelectedContact = null;
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
            }
        }
        #endregion

        #region DeleteCommand

        public ICommand DeleteCommand { get; }

        private void Delete()
        {
            DeleteAsync().Forget(logger);
        }

        /// <summary>
        /// Only a Yes answer deletes and closes; any other answer leaves the window open with
        /// nothing changed.
        /// </summary>
        private async Task DeleteAsync()
        {
            var confirmationNotification = new Notification(
                InternationalStrings.OSM_DialogCaption,
                LocalizationResources.OSM_Contacts_DeleteGroupMessage);

            var result = await ConfirmDeleteGroupInteraction.RaiseAsync(confirmationNotification);
            if (result == MessageBoxResult.Yes)
            {
                // An unsaved group has nothing in storage, so Yes only closes the window.
                if (!IsNew)
                {
                    contactsService.DeleteGroup(Id, Folder.Account);
                }

                IsForceClosing = true;
                await CloseInteraction.RaiseAsync();
            }
        }
        #endregion

        #region DiscardCommand

        public ICommand DiscardCommand { get; }

        private void Discard()
        {
            DiscardAsync().Forget(logger);
        }

        /// <summary>
        /// Closes at once when nothing changed; otherwise closes only on a Yes answer, dropping the
        /// edits without saving them.
        /// </summary>
        private async Task DiscardAsync()
        {
            if (HasChanges())
            {
                var discardNotification = new Notification(
                    InternationalStrings.OSM_DialogCaption,
                    LocalizationResources.OSM_Contacts_DiscardContactMessage);

                var discardResult = await ConfirmDeleteGroupInteraction.RaiseAsync(discardNotification);
                if (discardResult == MessageBoxResult.Yes)
                {
                    IsForceClosing = true;
                    await CloseInteraction.RaiseAsync();
                }
            }
            else
            {
                IsForceClosing = true;
                await CloseInteraction.RaiseAsync();
            }
        }
        #endregion

        #region SaveAndCloseCommand

        public ICommand SaveAndCloseCommand { get; }

        /// <summary>
        /// Id 0 is the only marker of an unsaved group.
        /// </summary>
        public bool IsNew => Id == 0;

        private bool IsNameEmpty()
        {
            return string.IsNullOrEmpty(Name);
        }

        /// <summary>
        /// A new group always counts as needing a save, even with no edits.
        /// </summary>
        private bool GroupIsNewOrHasChanges()
        {
            return IsNew || HasChanges();
        }

        private bool HasChanges()
        {
            var currentState = new GroupViewModelCrystallizedState(this);
            return crystallizedState.HasChanges(currentState);
        }

        private void SaveAndClose()
        {
            SaveAndCloseAsync().Forget(logger);
        }

        private async Task SaveAndCloseAsync()
        {
            var saveResult = await SaveAsync();

            // Skipped (nothing to save, or the empty-name prompt answered other than Yes or None)
            // also closes; Cancelled keeps the window open.
            if (saveResult == SaveGroupResult.Saved || saveResult == SaveGroupResult.Skipped)
            {
                IsForceClosing = true;
                await CloseInteraction.RaiseAsync();
            }
        }

        /// <summary>
        /// Asks for confirmation only when the name is empty. Trace: unchanged existing group gives
        /// Skipped; non-empty name saves and gives Saved; empty name with Yes saves, with None
        /// gives Cancelled, with any other answer stays Skipped and nothing is written.
        /// </summary>
        private async Task<SaveGroupResult> SaveAsync()
        {
            var saveResult = SaveGroupResult.Skipped;
            if (GroupIsNewOrHasChanges())
            {
                var confirmationResult = await ConfirmAsync(
                    IsNameEmpty,
                    LocalizationResources.OSM_Contacts_SaveContactWithoutNameMessage,
                    ConfirmSaveGroupInteraction);

                if (!confirmationResult.RequiresConfirmation || confirmationResult.IsConfirmed)
                {
                    await SaveGroupAsync();
                    saveResult = SaveGroupResult.Saved;
                }
                else if (confirmationResult.RequiresConfirmation && confirmationResult.MessageBoxResult == MessageBoxResult.None)
                {
                    saveResult = SaveGroupResult.Cancelled;
                }
            }

            return saveResult;
        }

        private async Task SaveGroupAsync()
        {
            Group group;

            // The account is read before any await, so the save goes to the folder account chosen
            // at the moment of saving.
            var account = Folder.Account;
            if (Id != 0)
            {
                // The stored group is loaded on a worker thread. If it comes back null nothing is
                // saved and the snapshot is left unchanged.
                var g = await Task.Run(() => contactsService.GetGroup(Id, account));
                group = g;
            }
            else
            {
                group = new Group();
            }

            if (group != null)
            {
                this.CopyTo(group);

                // SaveGroup takes the group by ref, so PersistChanges reads whatever instance the
                // call leaves in the variable.
                await Task.Run(() => { contactsService.SaveGroup(ref group, account); });
                PersistChanges(group);
            }
        }

        /// <summary>
        /// Pairs members by position: Contacts[i] receives the id of the i-th saved GroupContact.
        /// This requires the saved group's members to come back in the same order and count as
        /// Contacts.
        /// </summary>
        private void PersistChanges(Group group)
        {
            Id = group.Id;

            var updatedGroupContacts = group.GroupContacts.ToList();
            for (var i = 0; i < Contacts.Count; i++)
            {
                Contacts[i].Id = updatedGroupContacts[i].Id;
            }

            // A new snapshot makes HasChanges false until the next edit.
            crystallizedState = new GroupViewModelCrystallizedState(this);
        }
        #endregion SaveAndCloseCommand

        #region NewMessageCommand

        public ICommand NewMessageCommand { get; }

        private void NewMessage()
        {
            NewMessageAsync().Forget(logger);
        }

        private async Task NewMessageAsync()
        {
            // With no changes to an existing group no prompt appears and the mail opens directly.
            // Yes saves first so the group has a stored Id; any other answer composes nothing.
            var confirmationResult = await ConfirmAsync(
                GroupIsNewOrHasChanges,
                LocalizationResources.OSM_Contacts_SaveGroupMessage,
                ConfirmSaveGroupInteraction);

            if (!confirmationResult.RequiresConfirmation || confirmationResult.IsConfirmed)
            {
                if (confirmationResult.IsConfirmed)
                {
                    await SaveGroupAsync();
                }

                // The recipient is the group itself, by account, id and name, not its individual
                // members.
                var mailData = new EmailData
                {
                    To =
                    [
                        new EmailAddressGroup { Account = Folder.Account, GroupId = Id, Name = Name }
                    ]
                };

                organizerComposeWindowService.ComposeNewMail(mailData, Folder.Account);
            }
        }
        #endregion NewMessageCommand

        #region NewMeetingCommand

        public ICommand NewMeetingCommand { get; }

        private void NewMeeting()
        {
            NewMeetingAsync().Forget(logger);
        }

        private async Task NewMeetingAsync()
        {
            // Same prompt rules as NewMessageAsync: saves on Yes, goes on without a prompt when
            // nothing changed, and does nothing on any other answer.
            var confirmationResult = await ConfirmAsync(
                GroupIsNewOrHasChanges,
                LocalizationResources.OSM_Contacts_SaveGroupMessage,
                ConfirmSaveGroupInteraction);

            if (!confirmationResult.RequiresConfirmation || confirmationResult.IsConfirmed)
            {
                if (confirmationResult.IsConfirmed)
                {
                    await SaveGroupAsync();
                }

                // The meeting starts now and ends 30 minutes later, with the whole group as one
                // attendee of recipient type Group.
                var notification = new CreateEventNotification
                {
                    StartDate = DateTime.Now,
                    EndDate = DateTime.Now.AddMinutes(30.0),
                    Account = Folder.Account,
                    Attendees = [new AccountRecipient(Folder.Account, Id, RecipientSource.Contacts, Name, null, OfficeSuite.Organizer.Wpf.Enums.RecipientType.Group)],
                    HasAttendees = true
                };

                CreateMeeting.RaiseAsync(notification).Forget(logger);
            }
        }
        #endregion NewMeetingCommand

        #region OpenContactCommand

        public ICommand OpenContactCommand { get; }

        private void OpenContact()
        {
            OpenContactAsync().Forget(logger);
        }

        private async Task OpenContactAsync()
        {
            // OpenContactCommand can only run while SelectedContact is set, so the member here is
            // not null.
            var groupContact = SelectedContact;
            if (groupContact.ContactAccountId.HasValue && groupContact.ContactId.HasValue)
            {
                // The account is built from the member's stored account id alone and used only as
                // a lookup key.
                var account = new Account(groupContact.ContactAccountId.Value, null);
                if (contactsService.ContactExists(groupContact.ContactId.Value, account))
                {
                    contactWindowService.ShowEditorWindow(groupContact.ContactId.Value, account);
                }
                else
                {
                    await ShowMissingContactMessageBox(groupContact);
                }
            }
            else
            {
                await ShowMissingContactMessageBox(groupContact);
            }
        }

        /// <summary>
        /// AddToAddressbook creates a contact from the member's name and email in the current
        /// folder's account, points the member at it and opens its editor. RemoveContact drops the
        /// member from the list.
        /// </summary>
        private async Task ShowMissingContactMessageBox(IGroupContactViewModel groupContact)
        {
            var confirmationNotification = new Notification(
                InternationalStrings.OSM_DialogCaption,
                LocalizationResources.OSM_Contacts_MissingContact_MessageBox_Message);

            var confirmationResult = await ConfirmMissingContactsInteraction.RaiseAsync(confirmationNotification);

            if (confirmationResult == MissingContactDialogResult.AddToAddressbook)
            {
                var newContact = CreateContactForInsert(groupContact);
                var account = Folder.Account;

                contactsService.SaveContact(newContact, account);
                groupContact.ContactId = newContact.Id;
                groupContact.ContactAccountId = account.Id;

                // A non-zero member Id means the member is already stored. Its stored row is
                // updated right away, and the snapshot is patched so this repair does not count as
                // an unsaved edit. An unsaved member changes only in memory until the next save.
                if (groupContact.Id != 0)
                {
                    var group = contactsService.GetGroup(Id, account);
                    if (group != null)
                    {
                        var updateGroupContact = group.GroupContacts.FirstOrDefault(x => x.Id == groupContact.Id);
                        if (updateGroupContact != null)
                        {
                            updateGroupContact.ContactAccountId = groupContact.ContactAccountId;
                            updateGroupContact.ContactEmail = groupContact.Email;
                            updateGroupContact.ContactId = groupContact.ContactId;
                            updateGroupContact.ContactDisplayName = groupContact.Name;
                            updateGroupContact.ContactOrganization = groupContact.Organization;
                            updateGroupContact.ContactTitle = groupContact.JobTitle;

                            contactsService.UpdateGroupContact(updateGroupContact, account);
                            crystallizedState.UpdateGroupContactState(groupContact);
                        }
                    }
                }

                contactWindowService.ShowEditorWindow(newContact.Id, account);
            }
            else if (confirmationResult == MissingContactDialogResult.RemoveContact)
            {
                RemoveContact(groupContact);
            }
            else
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Builds an unsaved contact in the current folder from the member's display name and
        /// email.
        /// </summary>
        private Contact CreateContactForInsert(IGroupContactViewModel groupContact)
        {
            var newContact = new Contact
            {
                DisplayName = groupContact.Name,
                FolderId = Folder.FolderId
            };

            // The email is added even when the member's email is null or empty.
            newContact.Emails.Add(new ContactEmail { Email = groupContact.Email });

            var nameParser = new NameParser();
            // The display name is split into name parts; any part the parser leaves null becomes
            // an empty string.
            var parsedName = nameParser.Parse(newContact.DisplayName);

            newContact.Prefix = parsedName.Salutation ?? string.Empty;
            newContact.FirstName = parsedName.FirstName ?? string.Empty;
            newContact.MiddleName = parsedName.MiddleInitials ?? string.Empty;
            newContact.LastName = parsedName.LastName ?? string.Empty;
            newContact.Suffix = parsedName.Suffix ?? string.Empty;

            return newContact;
        }
        #endregion

        #region UpdateCommand

        public ICommand UpdateCommand { get; }

        private void Update()
        {
            UpdateAsync().Forget(logger);
        }

        /// <summary>
        /// Refreshes each member's email, name, title and organization from its stored contact and
        /// collects the members that could not be refreshed. Members without an account id or a
        /// contact id go straight to that list.
        /// </summary>
        private async Task UpdateAsync()
        {
            var notUpdatedContacts = Contacts
                .Where(x => x.ContactAccountId == null || x.ContactId == null)
                .ToList();

            // Members are grouped by account so that each account needs one GetContacts call.
            var contactsWithAccount = Contacts.Except(notUpdatedContacts).GroupBy(x => x.ContactAccountId!.Value);
            foreach (var contactsGroup in contactsWithAccount)
            {
                var updatedContacts = new List<IGroupContactViewModel>();

                var ids = contactsGroup.Select(c => c.ContactId!.Value).ToList();
                // Contacts whose first email is missing or blank are left out, so their members
                // count as not refreshed.
                var contacts = contactsService.GetContacts(ids, new Account(contactsGroup.Key, null))
                    .Where(c => !string.IsNullOrWhiteSpace(c.Emails.FirstOrDefault()?.Email));

                foreach (var contact in contacts)
                {
                    // Single needs exactly one member per contact id within an account group; two
                    // members pointing to the same contact throw.
                    var groupContact = contactsGroup.Single(c => c.ContactId == contact.Id);
                    groupContact.Email = contact.Emails.First().Email;
                    groupContact.Name = contact.DisplayName;
                    groupContact.JobTitle = contact.Title;
                    groupContact.Organization = contact.Organization;

                    updatedContacts.Add(groupContact);
                }

                // Example: account 5 holds members for contacts 10 and 11, and only 10 comes back
                // with an email, so the member for 11 joins the not-refreshed list.
                notUpdatedContacts.AddRange(contactsGroup.Except(updatedContacts));
            }

            if (notUpdatedContacts.Any())
            {
                var confirmationNotification = new Notification(
                    InternationalStrings.OSM_DialogCaption,
                    LocalizationResources.OSM_Contacts_Update_MissingContacts_MessageBox_Message);

                var confirmationResult = await ConfirmDeleteMissingContactsInteraction.RaiseAsync(confirmationNotification);

                // Only Delete removes the stale members from the list; the removal is saved only
                // by a later save.
                if (confirmationResult == DeleteMissingContactDialogResult.Delete)
                {
                    notUpdatedContacts.ForEach(c => Contacts.Remove(c));
                }
                else
                {
                    // Do nothing
                }
            }
        }
        #endregion

        #region OnClosing

        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
            // HandleWindowClosing is started without being awaited.
            HandleWindowClosing(eventArgs).Forget(logger);
        }

        /// <summary>
        /// When the close was not forced, the user is asked only if HasChanges is true; a new but
        /// unedited group closes without a prompt. Yes saves, None sets Cancel to keep the window
        /// open, and any other answer closes without saving.
        /// </summary>
        public async Task HandleWindowClosing(WindowClosingEventArgs args)
        {
            if (!IsForceClosing)
            {
                try
                {
                    var confirmationResult = await ConfirmAsync(
                        HasChanges,
                        LocalizationResources.OSM_Contacts_SaveGroupMessage,
                        ConfirmSaveGroupInteraction);

                    if (confirmationResult.RequiresConfirmation)
                    {
                        if (confirmationResult.IsConfirmed)
                        {
                            await SaveGroupAsync();
                        }
                        else if (confirmationResult.MessageBoxResult == MessageBoxResult.None)
                        {
                            args.Cancel = true;
                        }
                        else
                        {
                            // Do nothing
                        }
                    }
                }
                catch (Exception exception)
                {
                    logger.LogError(exception);
                }
                finally
                {
                    // Resetting the flag on both paths makes the next close prompt again.
                    IsForceClosing = false;
                }
            }
            else
            {
                IsForceClosing = false;
            }
        }
        #endregion

        /// <summary>
        /// Adds a newly created folder to the picker only when it is a changeable contacts folder
        /// with a parent; root folders and folders of other kinds are ignored.
        /// </summary>
        private void OnFolderCreated(object sender, Organizer.Core.Messages.FolderCreated<OfficeSuite.Organizer.Common.Interfaces.IFolder> e)
        {
            if (sender is IContactsAccount account && e.Folder is OfficeSuite.Contacts.Storage.Entities.Folder contactsFolder)
            {
                // The parent's name is looked up in the folders of the account that raised the
                // event.
                var parentFolderName = e.Folder.ParentFolderId != null
                    ? account.Folders.GetFolder(e.Folder.ParentFolderId.Value).Name
                    : null;

                if (parentFolderName != null && contactsFolder.CanManipulate())
                {
                    var newFolder = new FolderViewModel(e.Folder.Id, account.Account, e.Folder.Name, parentFolderName, contactsFolder.CanManipulate());
                    Folders.Add(newFolder);
                }
            }
        }

        #region Account events and helper methods

        /// <summary>
        /// Follows folder creation in each newly added contacts account, so new folders can appear
        /// in the picker.
        /// </summary>
        private void OnAccountAdded(object sender, AccountEventArgs e)
        {
            var account = application.GetAccount<IContactsAccount>(e.Account);
            if (account != null)
            {
                account.FolderCreated += OnFolderCreated;
            }
        }

        /// <summary>
        /// Stops following folder creation before the account is removed.
        /// </summary>
        private void OnAccountRemoving(object sender, AccountEventArgs e)
        {
            var account = application.GetAccount<IContactsAccount>(e!.Account);
            if (account != null)
            {
                account.FolderCreated -= OnFolderCreated;
            }
        }

        /// <summary>
        /// For a new group whose folder belongs to the removed account, the first folder of another
        /// account is selected (null if none is left), then all folders of the removed account are
        /// dropped. A stored group in the removed account is force-closed without a prompt.
        /// </summary>
        private void OnAccountRemoved(object sender, AccountEventArgs accountEventArgs)
        {
            if (IsNew)
            {
                if (Folder.Account == accountEventArgs.Account)
                {
                    Folder = Folders.FirstOrDefault(f => f.Account != accountEventArgs.Account);
                }

                Folders.RemoveAll(f => f.Account == accountEventArgs.Account);
            }
            else if (accountEventArgs.Account == Folder.Account)
            {
                IsForceClosing = true; // Force closing as this group is in a folder from the removed account
                CloseInteraction.RaiseAsync().Forget(logger);
            }
        }
        #endregion Account events and helper methods

        /// <summary>
        /// Returns RequiresConfirmation false with the default MessageBoxResult when the condition
        /// is false; callers treat that as permission to go on without saving.
        /// </summary>
        private async Task<ConfirmationResult> ConfirmAsync(
            Func<bool> confirmationCondition,
            string confirmationMessage,
            InteractionRequest<Notification, MessageBoxResult> confirmationDialogInteraction)
        {
            var result = new ConfirmationResult();
            if (confirmationCondition())
            {
                result.RequiresConfirmation = true;
                var confirmationNotification = new Notification(InternationalStrings.OSM_DialogCaption, confirmationMessage);

                result.MessageBoxResult = await confirmationDialogInteraction.RaiseAsync(confirmationNotification);
            }

            return result;
        }

        /// <summary>
        /// Carries whether a prompt was shown and how it was answered; IsConfirmed is true only for
        /// a Yes answer.
        /// </summary>
        private class ConfirmationResult
        {
            public bool RequiresConfirmation { get; set; }

            public bool IsConfirmed => MessageBoxResult == MessageBoxResult.Yes;

            public MessageBoxResult MessageBoxResult { get; set; }
        }

        /// <summary>
        /// SaveAsync returns Saved, Cancelled or Skipped; SaveAndCloseAsync closes the window on
        /// Saved or Skipped.
        /// </summary>
        private enum SaveGroupResult
        {
            None,
            Saved,
            Cancelled,
            Skipped
        }
    }
}
