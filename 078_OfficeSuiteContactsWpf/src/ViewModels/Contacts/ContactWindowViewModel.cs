/*
 * Backs a single contact editing window: commands save, delete, discard, or hand the contact to
 * mail and meeting composition, and every path that ends the window goes through ForceClose.
 * Saving is split into two steps. SaveAsync checks the email rule and the missing-name rule and
 * reports one of three outcomes. SaveContactAsync copies the view model onto a stored or new
 * entity and writes it through the aggregate service off the UI thread. Application events
 * listened to weakly close the window or prune its folder list when its contact or account
 * disappears. The IsForceClosing flag links ForceClose to OnClosing so that a close the code
 * starts itself skips the save prompt.
 */
namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Core;
using global::OfficeSuite.Contacts.Core.EventArguments;
using global::QuareFen.Wpf.Dialogs;
using global::OfficeSuite.Contacts.Core;
using global::OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using global::OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using global::OfficeSuite.Framework;
using global::OfficeSuite.Organizer.Core;
using global::OfficeSuite.Organizer.Core.Messages;
using global::OfficeSuite.Organizer.Wpf.Core;
using global::OfficeSuite.Organizer.Wpf.Enums;
using global::OfficeSuite.Organizer.Wpf.EventArguments;
using global::OfficeSuite.Organizer.Wpf.Interfaces;
using global::OfficeSuite.Organizer.Wpf.Models.Notifications;
using global::OfficeSuite.Organizer.Wpf.Windows.Services;
using Localization.Resources;
using global::QuareFen.Localization.Resources;
using WindowServices;
using Prism.Mvvm;
using Storage.Entities;
using Prism.Commands;
using global::QuareFen.Wpf.InteractionRequest;
using MessageBoxResult = global::QuareFen.Wpf.Dialogs.MessageBoxResult;

public class ContactWindowViewModel : BindableBase, ICloseNotifiable
{
    private readonly ILogger logger;
    private readonly IContactsApplication application;
    private readonly IAggregateContactsService contactsService;
    private readonly IOrganizerComposeWindowService organizerComposeWindowService;
    private readonly IContactWindowService contactWindowService;
    private readonly bool isEmailRequired;

    /// <summary>
    /// Dialogs are raised through these requests and awaited, so each async command pauses at the
    /// prompt and reads the user's choice as a MessageBoxResult.
    /// </summary>
    public InteractionRequest<CreateEventNotification> CreateMeeting { get; } =
        new InteractionRequest<CreateEventNotification>();

    public InteractionRequest<Notification, MessageBoxResult> ConfirmSaveContactInteraction { get; } =
        new InteractionRequest<Notification, MessageBoxResult>();

    public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } =
        new InteractionRequest<Notification, MessageBoxResult>();

    public InteractionRequest<Notification, MessageBoxResult> ConfirmDeleteContactInteraction { get; } =
        new InteractionRequest<Notification, MessageBoxResult>();

    public InteractionRequest CloseInteraction { get; } = new InteractionRequest();

    /// <summary>
    /// Only accounts added after construction get a FolderCreated subscription, through
    /// OnAccountAdded; this constructor subscribes to no account directly.
    /// </summary>
    public ContactWindowViewModel(
        IContactViewModel contactViewModel,
        ILogger logger,
        IContactsApplication application,
        IAggregateContactsService contactsService,
        IOrganizerComposeWindowService organizerComposeWindowService,
        IContactWindowService contactWindowService,
        Core.ContactWindowViewModelSettings contactWindowViewModelSettings)
    {
        this.Contact = contactViewModel;
        this.logger = logger;
        this.application = application;
        this.contactsService = contactsService;
        this.organizerComposeWindowService = organizerComposeWindowService;
        this.contactWindowService = contactWindowService;
        this.isEmailRequired = contactWindowViewModelSettings.IsEmailRequired;

        // Save, delete and save-and-new are enabled only while Contact.CanEdit is true; discard,
        // new message and new meeting have no condition.
        this.SaveAndCloseCommand = new DelegateCommand(this.SaveAndClose, this.CanEditContact);
        this.DeleteCommand = new DelegateCommand(this.Delete, this.CanEditContact);
        this.DiscardCommand = new DelegateCommand(this.Discard);
        this.SaveAndNewCommand = new DelegateCommand(this.SaveAndNew, this.CanEditContact);
        this.NewMessageCommand = new DelegateCommand(this.NewMessage);
        this.NewMeetingCommand = new DelegateCommand(this.NewMeeting);

        // The WeakEventManager holds these handlers weakly, so the long-lived application object
        // does not keep this view model alive after its window goes away.
        WeakEventManager<IContactsApplication, ContactDeletedEventArgs>.AddHandler(application, "ContactDeleted", this.OnContactDeleted);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountAdded", this.OnAccountAdded);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoving", this.OnAccountRemoving);
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoved", this.OnAccountRemoved);
    }

    public IContactViewModel Contact { get; }

    private bool CanEditContact()
    {
        return this.Contact.CanEdit;
    }

    public ICommand SaveAndCloseCommand { get; }

    private void SaveAndClose()
    {
        // The task is passed to Forget with the logger instead of being awaited, so the void
        // command handler returns at once while the dialogs and save go on.
        this.SaveAndCloseAsync()
            .Forget(logger);
    }

    private async Task SaveAndCloseAsync()
    {
        var saveResult = await SaveAsync();

        // Skipped counts as success here: an existing contact with no changes closes straight away
        // without writing anything.
        if (saveResult != SaveContactResult.Cancelled)
        {
            await this.ForceClose();
        }
    }

    public ICommand DeleteCommand { get; }

    private void Delete()
    {
        this.DeleteAsync()
            .Forget(logger);
    }

    private async Task DeleteAsync()
    {
        var confirmationMessage = new Notification(
            InternationalStrings.OSM_DialogCaption,
            OfficeStrings.OSM_Contacts_DeleteContactMessage);

        var userChoice = await this.ConfirmDeleteContactInteraction.RaiseAsync(confirmationMessage);
        if (userChoice == MessageBoxResult.Yes)
        {
            // A new contact has never been stored, so confirming only closes the window; there is
            // nothing to delete in the service.
            if (!this.IsNewContact)
            {
                this.contactsService.DeleteContact(this.Contact.Id, this.Contact.Folder.Account);
            }

            await this.ForceClose();
        }
    }

    public ICommand DiscardCommand { get; }

    private void Discard()
    {
        this.DiscardAsync()
            .Forget(logger);
    }

    private async Task DiscardAsync()
    {
        // The prompt appears only when there are unsaved changes; a clean contact closes
        // immediately.
        if (this.Contact.HasChanges())
        {
            var confirmationMessage = new Notification(
                InternationalStrings.OSM_DialogCaption,
                OfficeStrings.OSM_Contacts_DiscardContactMessage);

            var userChoice = await this.ConfirmDeleteContactInteraction.RaiseAsync(confirmationMessage);
            if (userChoice == MessageBoxResult.Yes)
            {
                await this.ForceClose();
            }
        }
        else
        {
            await this.ForceClose();
        }
    }

    public ICommand SaveAndNewCommand { get; }

    private void SaveAndNew()
    {
        this.SaveAndNewAsync()
            .Forget(logger);
    }

    private async Task SaveAndNewAsync()
    {
        var saveResult = await this.SaveAsync();

        if (saveResult != SaveContactResult.Cancelled)
        {
            // Folder and account are read after the close, so the creator window opens in the same
            // folder and account the contact was just saved to.
            await this.ForceClose();
            this.contactWindowService.ShowCreatorWindow(
                this.Contact.Folder.FolderId,
                this.Contact.Folder.Account);
        }
    }

    public ICommand NewMessageCommand { get; }

    private void NewMessage()
    {
        this.NewMessageAsync()
            .Forget(logger);
    }

    private async Task NewMessageAsync()
    {
        var result = await this.ConfirmAsync(
            this.ContactIsNewOrHasChanges,
            OfficeStrings.OSM_Contacts_SaveContactMessage,
            this.ConfirmSaveContactInteraction);

        if (!result.RequiresConfirmation || result.IsConfirmed)
        {
            if (result.IsConfirmed)
            {
                // The save is awaited here. The message is composed from the view model's values
                // whether or not the save has succeeded.
                await this.SaveContactAsync();
            }

            // Only the first email entry is used, and only its blank check matters here;
            // TrimStart("mailto:") is applied to its text before it goes into the To list.
            var email = this.Contact.Emails.FirstOrDefault();

            if (string.IsNullOrWhiteSpace(email?.Email))
            {
                var enterValidEmailAddressNotification = new Notification(
                    InternationalStrings.OSM_DialogCaption,
                    OfficeStrings.OSM_Contacts_EnterValidEmailAddressMessage);

                await this.NotificationDialogInteraction.RaiseAsync(enterValidEmailAddressNotification);
            }
            else
            {
                var emailData = new EmailData
                {
                    To =
                    [
                        new EmailAddress
                        {
                            Address = email.Email.TrimStart("mailto:"),
                            Name = this.Contact.FullName
                        }
                    ]
                };

                this.organizerComposeWindowService.ComposeNewMail(
                    emailData,
                    this.Contact.Folder.Account);
            }
        }
    }

    public ICommand NewMeetingCommand { get; }

    private void NewMeeting()
    {
        this.NewMeetingAsync()
            .Forget(logger);
    }

    private async Task NewMeetingAsync()
    {
        var result = await this.ConfirmAsync(
            this.ContactIsNewOrHasChanges,
            OfficeStrings.OSM_Contacts_SaveContactMessage,
            this.ConfirmSaveContactInteraction);

        if (!result.RequiresConfirmation || result.IsConfirmed)
        {
            if (result.IsConfirmed)
            {
                // As with NewMessage, the meeting is only created after the save completes.
                await this.SaveContactAsync();
            }

            // Like NewMessage, this checks only the first entry. With a blank first email and a
            // filled second one, the save rule in SaveAsync passes, but this branch still shows
            // the enter-valid-address notice.
            var email = this.Contact.Emails.FirstOrDefault()?.Email;

            if (string.IsNullOrWhiteSpace(email))
            {
                var enterValidEmailAddressNotification = new Notification(
                    InternationalStrings.OSM_DialogCaption,
                    OfficeStrings.OSM_Contacts_EnterValidEmailAddressMessage);

                await this.NotificationDialogInteraction.RaiseAsync(enterValidEmailAddressNotification);
            }
            else
            {
                // The meeting starts at the current local time and ends 30 minutes later, with the
                // contact as its one email attendee. The raise is not awaited, so this method
                // finishes before that dialog closes.
                this.CreateMeeting
                    .RaiseAsync(
                        new CreateEventNotification
                        {
                            StartDate = DateTime.Now,
                            EndDate = DateTime.Now.AddMinutes(30D),
                            Account = this.Contact.Folder.Account,
                            Attendees = [
                                new AccountRecipient(
                                    this.Contact.Folder.Account,
                                    this.Contact.Id,
                                    RecipientSource.Contacts,
                                    this.Contact.FullName,
                                    email.TrimStart("mailto:"),
                                    RecipientType.Email
                                )
                            ],
                            HasAttendees = true
                        })
                    .Forget(this.logger);
            }
        }
    }

    /// <summary>
    /// When the condition is false no dialog is shown and RequiresConfirmation stays false, so
    /// callers must test RequiresConfirmation before they trust IsConfirmed or IsCanceled.
    /// </summary>
    private async Task<ConfirmationResult> ConfirmAsync(
        Func<bool> confirmationCondition,
        string confirmationMessage,
        InteractionRequest<Notification, MessageBoxResult> confirmationDialogInteraction)
    {
        ConfirmationResult result = new();

        if (confirmationCondition())
        {
            result.RequiresConfirmation = true;

            var confirmationDialog = new Notification(
                InternationalStrings.OSM_DialogCaption,
                confirmationMessage);

            var dialogResult = await confirmationDialogInteraction.RaiseAsync(confirmationDialog);
            result.MessageBoxResult = dialogResult;
        }

        return result;
    }

    /// <summary>
    /// Returns Skipped when nothing needs saving, Cancelled when validation, the user or a failed
    /// save stops it, and Saved when the view model is clean after writing.
    /// </summary>
    private async Task<SaveContactResult> SaveAsync()
    {
        var saveResult = SaveContactResult.Skipped;

        if (this.ContactIsNewOrHasChanges())
        {
            if (this.isEmailRequired)
            {
                // With the email rule on, the contact passes as soon as any one entry is
                // non-blank; an empty list or only whitespace entries counts as empty.
                var isEmailEmpty = !this.Contact.Emails.Any(email => !string.IsNullOrWhiteSpace(email.Email));

                // Email is required
                if (isEmailEmpty)
                {
                    var emailFieldIsRequiredNotification = new Notification(
                        InternationalStrings.OSM_DialogCaption,
                        OfficeStrings.OSM_Contacts_EmailFieldIsRequiredMessage);

                    await this.NotificationDialogInteraction.RaiseAsync(emailFieldIsRequiredNotification);

                    saveResult = SaveContactResult.Cancelled;

                    return saveResult;
                }
            }

            // An empty full name leads to a prompt. Yes saves the contact and Cancel returns
            // Cancelled. Any other answer, such as No, falls through with saveResult still
            // Skipped, so SaveAndClose closes the window without saving.
            var result = await this.ConfirmAsync(
                this.IsNameEmpty,
                OfficeStrings.OSM_Contacts_SaveContactWithoutNameMessage,
                this.ConfirmSaveContactInteraction);

            if (!result.RequiresConfirmation || result.IsConfirmed)
            {
                await this.SaveContactAsync();

                // A failed save leaves the entry new or changed, so the window stays open.
                saveResult = this.ContactIsNewOrHasChanges()
                    ? SaveContactResult.Cancelled
                    : SaveContactResult.Saved;

            }
            else if (result.RequiresConfirmation && result.IsCanceled)
            {
                saveResult = SaveContactResult.Cancelled;
            }
        }

        return saveResult;
    }

    /// <summary>
    /// Writes the view model into a storage entity. Id 0 means a fresh Contact; any other id loads
    /// the stored entity on a pool thread. A null lookup shows the save-failed notice and writes
    /// nothing.
    /// </summary>
    private async Task SaveContactAsync()
    {
        var account = this.Contact.Folder.Account;
        var id = this.Contact.Id;

        Contact? contact;

        if (id != 0)
        {
            contact = await Task.Run(() => this.contactsService.GetContact(
                id,
                account));
        }
        else
        {
            contact = new Contact();
        }

        if (contact != null)
        {
            // Values go onto the loaded entity rather than a new one, so stored fields that the
            // view model does not copy are kept on an update.
            this.Contact.CopyTo(contact);

            await Task.Run(() => this.contactsService.SaveContact(contact, account));

            // The id is read from the entity after SaveContact has run, so any id the service
            // gives it during the save is the one PersistChanges receives.
            this.Contact.PersistChanges(contact.Id);
        }
        else
        {
            var saveFailedMessage = new Notification(
                InternationalStrings.OSM_DialogCaption,
                OfficeStrings.OSM_Contacts_SaveFailedMessage);

            await this.NotificationDialogInteraction.RaiseAsync(saveFailedMessage);
        }
    }

    /// <summary>
    /// Zero is the marker for a contact that has never been stored, in line with the id check in
    /// SaveContactAsync.
    /// </summary>
    public bool IsNewContact => this.Contact.Id == 0;

    private bool IsNameEmpty()
    {
        return string.IsNullOrEmpty(this.Contact.FullName);
    }

    private bool ContactIsNewOrHasChanges()
    {
        return this.IsNewContact || this.Contact.HasChanges();
    }

    private void OnFolderCreated(object? sender, FolderCreated<OfficeSuite.Organizer.Common.Interfaces.IFolder> e)
    {
        // The handler acts only when the sender is a contacts account and the folder is a storage
        // Folder entity; other senders and folder types are ignored.
        if (sender is IContactsAccount account && e.Folder is Storage.Entities.Folder folder)
        {
            // A root folder has no ParentFolderId, so folderName stays null and the check below
            // skips it; only subfolders whose parent is found by id are offered.
            var folderName = e.Folder.ParentFolderId.HasValue
                ? account.Folders.GetFolder(e.Folder.ParentFolderId.Value).Name
                : null;

            if (folderName != null && folder.CanManipulate())
            {
                var maxEmailsCount = account.Settings.MaxEmailsCount;
                var maxAddressesCount = account.Settings.MaxAddressesCount;
                var maxPhonesCount = account.Settings.MaxPhonesCount;

                // The per-account limits on emails, addresses and phones are read from the account
                // settings when the folder is created and passed to the new folder view model.
                var folderViewModel = new FolderViewModelExtended(
                    e.Folder.Id,
                    account.Account,
                    e.Folder.Name,
                    folderName,
                    folder.CanManipulate(),
                    maxEmailsCount,
                    maxAddressesCount,
                    maxPhonesCount);

                Contact.Folders.Add(folderViewModel);
            }
        }
    }

    private void OnAccountAdded(object? sender, AccountEventArgs e)
    {
        if (this.application.GetAccount<IContactsAccount>(e.Account) is { } contactsAccount)
        {
            // This handler is held strongly, unlike the weak application handlers, and is removed
            // again in OnAccountRemoving.
            contactsAccount.FolderCreated += this.OnFolderCreated;
        }
    }

    private void OnAccountRemoving(object? sender, AccountEventArgs e)
    {
        if (this.application.GetAccount<IContactsAccount>(e.Account) is { } contactsAccount)
        {
            contactsAccount.FolderCreated -= this.OnFolderCreated;
        }
    }

    private void OnAccountRemoved(object? sender, AccountEventArgs accountEventArgs)
    {
        // A new contact can still be moved, so it stays open and just loses that account's
        // folders. An existing contact belongs to the removed account's store, so its window
        // closes.
        if (this.IsNewContact)
        {
            var account = accountEventArgs.Account;

            if (this.Contact.Folder?.Account == account)
            {
                // The target folder is reassigned before the removal below. It becomes the first
                // folder from another account, or null if no other account has one.
                this.Contact.Folder = this.Contact.Folders.FirstOrDefault(f => f.Account != account);
            }

            this.Contact.Folders.RemoveAll(f => f.Account == account);
        }
        else
        {
            if (accountEventArgs.Account == this.Contact.Folder.Account)
            {
                this.ForceClose().Forget(this.logger);
            }
        }
    }

    private void OnContactDeleted(object? sender, ContactDeletedEventArgs args)
    {
        // Both id and account must match, because two accounts can hold contacts with the same id.
        if (args.ContactId == this.Contact.Id && args.Account == this.Contact.Folder.Account)
        {
            this.ForceClose().Forget(this.logger);
        }
    }

    public void OnClosing(WindowClosingEventArgs eventArgs)
    {
        try
        {
            // HandleWindowClosingAsync runs synchronously up to its first await, so it reads
            // IsForceClosing before the finally block resets it; the reset then gets the next
            // user-started close ready to prompt again.
            eventArgs.AddPendingOperation(this.HandleWindowClosingAsync(eventArgs));
        }
        finally
        {
            this.IsForceClosing = false;
        }
    }

    private async Task HandleWindowClosingAsync(WindowClosingEventArgs args)
    {
        // A close started by ForceClose skips the prompt entirely, because every caller of
        // ForceClose has already saved, discarded or deleted.
        if (!this.IsForceClosing)
        {
            try
            {
                // The check here is HasChanges alone, not new-or-changed, so a new contact the
                // user never edited closes without a prompt.
                var result = await this.ConfirmAsync(
                    this.Contact.HasChanges,
                    OfficeStrings.OSM_Contacts_SaveContactMessage,
                    this.ConfirmSaveContactInteraction);

                // Yes closes only when SaveAsync returns Saved; a Skipped or Cancelled result,
                // such as a missing required email, keeps the window open. Cancel keeps it open,
                // and any other answer closes without saving.
                if (result.RequiresConfirmation)
                {
                    if (result.IsConfirmed)
                    {
                        var save = await this.SaveAsync();
                        if (save != SaveContactResult.Saved)
                        {
                            args.Cancel = true;
                        }
                    }
                    else if (result.IsCanceled)
                    {
                        args.Cancel = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the dialogs or the save keeps the window open instead of
                // letting the window close while a save may be half done.
                args.Cancel = true;
                this.logger.LogError(e);
            }
        }
    }

    /// <summary>
    /// Set only by ForceClose and cleared in OnClosing, so it is true only for the close that
    /// ForceClose starts.
    /// </summary>
    internal bool IsForceClosing { get; set; } = false;

    private Task ForceClose()
    {
        this.IsForceClosing = true;
        return this.CloseInteraction.RaiseAsync();
    }

    /// <summary>
    /// Holds one dialog answer; the MessageBoxResult getter is private, so callers can only see it
    /// through the Yes and Cancel checks.
    /// </summary>
    private class ConfirmationResult
    {
        public MessageBoxResult MessageBoxResult { private get; set; }

        public bool RequiresConfirmation { get; set; } = false;

        public bool IsConfirmed => this.MessageBoxResult == MessageBoxResult.Yes;

        public bool IsCanceled => this.MessageBoxResult == MessageBoxResult.Cancel;
    }

    /// <summary>
    /// Skipped means there was nothing to write, Saved means the write left no pending changes, and
    /// Cancelled means the caller must keep the window open.
    /// </summary>
    private enum SaveContactResult
    {
        Skipped,
        Saved,
        Cancelled
    }
}
