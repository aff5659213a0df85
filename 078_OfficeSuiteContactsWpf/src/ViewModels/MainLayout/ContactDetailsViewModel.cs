/*
 * Read-only details of one contact, with commands to open the editor, delete the contact and start
 * a mail. The constructor copies the contact's fields and sorts emails, phones and addresses by
 * preference, highest first. It keeps only the first instant messenger entry and the first URL.
 * The folder is looked up through the aggregate service, and its CanManipulate decides whether the
 * edit and delete commands can run. CanEdit is exposed separately. Deletion first asks the view
 * for confirmation through ConfirmationInteraction and only then calls the service.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using QuareFen.Wpf.Dialogs;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Contacts.Wpf.ViewModels.MainLayout;

public class ContactDetailsViewModel : BindableBase, IItemDetailsViewModel
{
    private readonly IContactWindowService contactWindowService;
    private readonly IAggregateContactsService contactsService;
    private readonly IOrganizerComposeWindowService composeWindowService;
    private readonly ILogger logger;

    public ContactDetailsViewModel(IContactsAccount contactsAccount, bool canEdit, Contact contact, IContactWindowService contactWindowService, IAggregateContactsService contactsService, IOrganizerComposeWindowService composeWindowService, ILogger logger)
    {
        this.contactWindowService = contactWindowService;
        this.contactsService = contactsService;
        this.composeWindowService = composeWindowService;
        this.logger = logger;
        // Single throws unless exactly one folder matches both the folder id and the account.
        // Construction therefore fails if the contact's folder is missing from GetAllFolders or
        // appears twice.
        Folder = contactsService.GetAllFolders().Single(f => f.FolderId == contact.FolderId && f.Account == contactsAccount.Account);
        Id = contact.Id;
        CanEdit = canEdit;

        JobTitle = contact.Title;
        Organization = contact.Organization;
        NickName = contact.NickName;
        Birthday = contact.Birthday;
        Comment = contact.Comment;
        FullName = contact.DisplayName;
        // Sorts by descending Preference: entries with preferences 1, 5 and 3 are listed as 5, 3,
        // 1. Entries with equal preference keep their stored order.
        Emails.AddRange(contact.Emails
            .OrderByDescending(e => e.Preference)
            .Select(e => new ContactEmailViewModel(e.Email, e.Purpose)));
        Phones.AddRange(contact.Telephones
            .OrderByDescending(p => p.Preference)
            .Select(p => new ContactPhoneViewModel(p.Telephone, p.Purpose)));
        Addresses.AddRange(contact.Addresses
            .OrderByDescending(a => a.Preference)
            .Select(a => a.ToViewModel()));
        // Only the first messenger entry is shown; any further entries are dropped, and the same
        // applies to Urls below.
        Im = contact.InstantMessengers
            .FirstOrDefault()
            .ToViewModel();
        Url = contact.Urls
            .FirstOrDefault()
            .ToViewModel();
        FileAs = contact.FileAs;

        // The editor command uses CanDelete as its guard, so both commands follow
        // Folder.CanManipulate rather than CanEdit.
        OpenContactWindowCommand = new DelegateCommand(OpenContactWindow, CanDelete);
        DeleteCommand = new DelegateCommand(Delete, CanDelete);
        // The handler receives the clicked email's view model as the command parameter.
        SendEmailCommand = new DelegateCommand<ContactEmailViewModel>(SendEmail);
    }

    public ObservableCollection<ContactEmailViewModel> Emails { get; } = [];

    public ObservableCollection<ContactPhoneViewModel> Phones { get; } = [];

    public ObservableCollection<ContactAddressViewModel> Addresses { get; } = [];

    /// <summary>
    /// The view has to answer this request, because DeleteAsync awaits its result before doing
    /// anything.
    /// </summary>
    public InteractionRequest<Notification, MessageBoxResult> ConfirmationInteraction { get; } = new();

    public ulong Id { get; }
    
    public bool CanEdit { get; }

    public FolderViewModel Folder
    {
        get;
    }

    public string FullName { get; }

    public string JobTitle { get; }

    public string Organization { get; }

    public string NickName { get; }

    public string FileAs { get; }

    public string Comment { get; }

    public DateTime? Birthday { get; }

    public ContactInstantMessengerViewModel Im { get; }

    public ContactUrlViewModel Url { get; }

    public ICommand OpenContactWindowCommand { get; }

    private void OpenContactWindow()
    {
        try
        {
            contactWindowService.ShowEditorWindow(Id, Folder.Account);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }
    
    public ICommand DeleteCommand { get; }

    private void Delete()
    {
        // Starts DeleteAsync without awaiting it and hands the logger to Forget.
        DeleteAsync().Forget(logger);        
    }

    private bool CanDelete() => Folder.CanManipulate;

    private async Task DeleteAsync()
    {
        var notification = new Notification(QuareFen.Localization.Resources.InternationalStrings.OSM_DialogCaption, OfficeSuite.Localization.Resources.OfficeStrings.OSM_Contacts_DeleteContactMessage);
        var result = await ConfirmationInteraction.RaiseAsync(notification);
        // Only an explicit Yes deletes the contact; any other answer leaves it untouched.
        if (result == MessageBoxResult.Yes)
        {
            contactsService.DeleteContact(Id, Folder.Account);
        }
    }
    
    public DelegateCommand<ContactEmailViewModel> SendEmailCommand { get; }

    private void SendEmail(ContactEmailViewModel email)
    {
        try
        {
            var emailToSend = new EmailData()
            {
                To = [
                    new EmailAddress() { Address = email.Email.TrimStart("mailto:"), Name = FullName }
                ]
            };
            // The mail is composed from the account that owns the contact's folder.
            composeWindowService.ComposeNewMail(emailToSend, Folder.Account);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }
}
