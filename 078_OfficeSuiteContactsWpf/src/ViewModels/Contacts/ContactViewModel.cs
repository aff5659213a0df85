/*
 * Builds the editable form of a stored contact. The constructor copies the contact's fields, picks
 * its folder, fills the email, phone and address lists with the highest Preference first, and adds
 * a blank row to any empty list. Each folder limits how many entries a list may hold, and the add
 * commands and the Folder setter enforce those limits. FullName is parsed into name parts, while
 * UpdateName works the other way, and both rebuild the FileAs choices. A snapshot taken at
 * construction, and again in PersistChanges, is the baseline HasChanges compares against.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Framework;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Data;
using Prism.Mvvm;
using Prism.Commands;


namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactViewModel : BindableBase, IContactViewModel, IPersonName
{
    /// <summary>
    /// Used only to log failures of the name parser in the FullName setter.
    /// </summary>
    private readonly OfficeSuite.Framework.ILogger logger;

    public ContactViewModel(Account account, Contact contact, bool canEdit, OfficeSuite.Framework.ILogger logger, IAggregateContactsService contactsService)
    {
        this.logger = logger;
        Account = account;

        // The commands must exist before Folder is assigned, because the Folder setter raises
        // CanExecuteChanged on all six of them.
        AddEmailCommand = new DelegateCommand(AddEmail, CanAddEmail);
        DeleteEmailCommand = new DelegateCommand<ContactEmailViewModel>(DeleteEmail, CanDeleteEmail);
        AddPhoneCommand = new DelegateCommand(AddPhone, CanAddPhone);
        DeletePhoneCommand = new DelegateCommand<ContactPhoneViewModel>(DeletePhone, CanDeletePhone);
        AddAddressCommand = new DelegateCommand(AddAddress, CanAddAddress);
        DeleteAddressCommand = new DelegateCommand<ContactAddressViewModel>(DeleteAddress, CanDeleteAddress);

        Folders = new ObservableCollection<FolderViewModelExtended>(contactsService.GetAllFoldersExtended());
        // Single throws unless exactly one folder matches both the folder id and the account. The
        // lists are still empty at this point, so the setter trims nothing. The pruning below
        // keeps the contact's own folder even when that folder cannot be manipulated.
        Folder = Folders.Single(f => f.FolderId == contact.FolderId && f.Account == account);
        // remove folders that are not available for manipulation
        Folders.RemoveAll(f => !f.CanManipulate && f != Folder);

        // Basic info
        Id = contact.Id;
        CanEdit = canEdit;
        JobTitle = contact.Title;
        Organization = contact.Organization;
        NickName = contact.NickName;
        Birthday = contact.Birthday;
        Comment = contact.Comment;

        // Fills the name parts, generates fullName and builds the FileAs choices.
        UpdateName(contact);

        Emails.AddRange(contact.Emails.OrderByDescending(e => e.Preference).Select(e => new ContactEmailViewModel(e.Email, e.Purpose)));
        Phones.AddRange(contact.Telephones.OrderByDescending(p => p.Preference).Select(p => new ContactPhoneViewModel(p.Telephone, p.Purpose)));
        Addresses.AddRange(contact.Addresses.OrderByDescending(a => a.Preference).Select(a => a.ToViewModel()));
        // Only the first messenger and the first URL are kept.
        Im = contact.InstantMessengers.FirstOrDefault().ToViewModel();
        Url = contact.Urls.FirstOrDefault().ToViewModel();

        // AddEmail, AddPhone and AddAddress are called directly rather than through their
        // commands, so the folder limits are not checked here.
        if (!Emails.Any())
        {
            AddEmail();
        }

        if (!Phones.Any())
        {
            AddPhone();
        }

        if (!Addresses.Any())
        {
            AddAddress();
        }

        // Taken last, so the blank placeholder rows are part of the baseline and do not count as
        // changes.
        crystallizedState = new ContactViewModelCrystallizedState(this);
    }

    public ulong  Id { get; private set; }

    public bool CanEdit { get; }

    public ObservableCollection<FolderViewModelExtended> Folders { get; }

    public Account Account { get; }

    private FolderViewModelExtended? folder;
    public FolderViewModelExtended? Folder
    {
        get => folder;
        set
        {
            // Trims each list from the end, which for loaded lists removes the lowest-Preference
            // entries. For example, three emails and a new folder with MaxEmailsCount 2 leave the
            // first two. With a null Folder the lifted comparison is false, so nothing is removed.
            if (SetProperty(ref folder, value, nameof(Folder)))
            {
                //Align Emails, Addresses and Phones to the new folder
                while (Emails.Count > Folder?.MaxEmailsCount)
                {
                    Emails.RemoveAt(Emails.Count-1);
                }
                AddEmailCommand.RaiseCanExecuteChanged();
                DeleteEmailCommand.RaiseCanExecuteChanged();

                while (Addresses.Count > Folder?.MaxAddressesCount)
                {
                    Addresses.RemoveAt(Addresses.Count-1);
                }
                AddAddressCommand.RaiseCanExecuteChanged();
                DeleteAddressCommand.RaiseCanExecuteChanged();

                while (Phones.Count > Folder?.MaxPhonesCount)
                {
                    Phones.RemoveAt(Phones.Count-1);
                }
                AddPhoneCommand.RaiseCanExecuteChanged();
                DeletePhoneCommand.RaiseCanExecuteChanged();
            }
        }
    }

    private string? fullName;
    public string? FullName
    {
        get => fullName;
        set
        {
            // Returning early skips a parse when the value is unchanged.
            if (fullName == value)
            {
                return;
            }

            fullName = value;
            Core.Name name;
            try
            {
                // Missing parts become empty strings. If parsing throws, the whole text is stored
                // as LastName and the other parts are cleared.
                name = new NameParser().Parse(fullName);
                Prefix = name.Salutation ?? string.Empty;
                FirstName = name.FirstName ?? string.Empty;
                MiddleName = name.MiddleInitials ?? string.Empty;
                LastName = name.LastName ?? string.Empty;
                Suffix = name.Suffix ?? string.Empty;
            }
            catch (Exception ex)
            {
                logger.LogError(ex);

                Prefix = string.Empty;
                FirstName = string.Empty;
                MiddleName = string.Empty;
                Suffix = string.Empty;
                LastName = fullName;
            }

            RaisePropertyChanged(nameof(FullName));
            InitializePossibleFileAsValues();
        }
    }

    internal void UpdateName(IPersonName personName)
    {
        Prefix = personName.Prefix;
        FirstName = personName.FirstName;
        MiddleName = personName.MiddleName;
        LastName = personName.LastName;
        Suffix = personName.Suffix;
        // Writes the backing field so the generated display name is not re-parsed by the FullName
        // setter.
        fullName = this.GenerateDisplayName();
        InitializePossibleFileAsValues();
        RaisePropertyChanged(nameof(FullName));
    }

    /// <summary>
    /// These name parts have no change notification of their own. Callers see updates only through
    /// the FullName and FileAs notifications.
    /// </summary>
    public string? Prefix { get; private set; }

    public string? FirstName { get; private set; }

    public string? MiddleName { get; private set; }

    public string? LastName { get; private set; }

    public string? Suffix { get; private set; }

    public string?  JobTitle { get; set; }

    private string? organization;
    public string? Organization
    {
        get => organization;
        set => SetProperty(ref organization, value, nameof(Organization));
    }

    public string?  NickName { get; set; }

    public string?  FileAs { get; set; }

    public string?  Comment { get; set; }

    public DateTime? Birthday { get; set; }

    public ObservableCollection<ContactEmailViewModel> Emails { get; } = new ObservableCollection<ContactEmailViewModel>();

    public ObservableCollection<ContactPhoneViewModel> Phones { get; } = new ObservableCollection<ContactPhoneViewModel>();

    public ObservableCollection<ContactAddressViewModel> Addresses { get; } = new ObservableCollection<ContactAddressViewModel>();

    public ContactInstantMessengerViewModel Im { get; }

    public ContactUrlViewModel Url { get; }

    public ObservableCollection<string> PossibleFileAsValues { get; } =
        new ObservableCollection<string>();

    public DelegateCommand AddEmailCommand { get; }
    private void AddEmail()
    {
        Emails.Add(new ContactEmailViewModel());
        AddEmailCommand.RaiseCanExecuteChanged();
        DeleteEmailCommand.RaiseCanExecuteChanged();
    }
    /// <summary>
    /// A null Folder makes the comparison false, so nothing can be added. For example, with two
    /// emails and a limit of 3 the result is true. Phones and addresses follow the same rule.
    /// </summary>
    private bool CanAddEmail()
    {
        return Emails.Count < Folder?.MaxEmailsCount;
    }

    public DelegateCommand<ContactEmailViewModel> DeleteEmailCommand { get; }
    private void DeleteEmail(ContactEmailViewModel email)
    {
        Emails.Remove(email);
        AddEmailCommand.RaiseCanExecuteChanged();
        DeleteEmailCommand.RaiseCanExecuteChanged();
    }
    /// <summary>
    /// Keeps at least one row, and the item argument is not consulted. The phone and address
    /// versions behave the same way.
    /// </summary>
    private bool CanDeleteEmail(ContactEmailViewModel email)
    {
        return Emails.Count > 1;
    }

    public DelegateCommand AddPhoneCommand { get; }
    private void AddPhone()
    {
        Phones.Add(new ContactPhoneViewModel());
        AddPhoneCommand.RaiseCanExecuteChanged();
        DeletePhoneCommand.RaiseCanExecuteChanged();
    }
    private bool CanAddPhone()
    {
        return Phones.Count < Folder?.MaxPhonesCount;
    }

    public DelegateCommand<ContactPhoneViewModel> DeletePhoneCommand { get; }
    private void DeletePhone(ContactPhoneViewModel phone)
    {
        Phones.Remove(phone);
        AddPhoneCommand.RaiseCanExecuteChanged();
        DeletePhoneCommand.RaiseCanExecuteChanged();
    }
    private bool CanDeletePhone(ContactPhoneViewModel phone)
    {
        return Phones.Count > 1;
    }

    public DelegateCommand AddAddressCommand { get; }
    private void AddAddress()
    {
        Addresses.Add(new ContactAddressViewModel());
        AddAddressCommand.RaiseCanExecuteChanged();
        DeleteAddressCommand.RaiseCanExecuteChanged();
    }
    private bool CanAddAddress()
    {
        return Addresses.Count < Folder?.MaxAddressesCount;
    }

    public DelegateCommand<ContactAddressViewModel> DeleteAddressCommand { get; }
    private void DeleteAddress(ContactAddressViewModel address)
    {
        Addresses.Remove(address);
        AddAddressCommand.RaiseCanExecuteChanged();
        DeleteAddressCommand.RaiseCanExecuteChanged();
    }
    private bool CanDeleteAddress(ContactAddressViewModel address)
    {
        return Addresses.Count > 1;
    }

    private ContactViewModelCrystallizedState crystallizedState;

    /// <summary>
    /// Compares a fresh snapshot with the baseline from the constructor or the last PersistChanges.
    /// </summary>
    public bool HasChanges()
    {
        ContactViewModelCrystallizedState currentState = new ContactViewModelCrystallizedState(this);

#pragma warning disable CS8604 // Possible null reference argument.
        return crystallizedState.HasChanges(currentState);
#pragma warning restore CS8604 // Possible null reference argument.
    }

    /// <summary>
    /// Id is updated before the new baseline is taken, so the baseline reflects the saved id.
    /// </summary>
    public void PersistChanges(ulong newId)
    {
        Id = newId;
        crystallizedState = new ContactViewModelCrystallizedState(this);
    }

    /// <summary>
    /// Matches runs of two or more spaces, which empty name parts leave behind.
    /// </summary>
    private static readonly Regex TrimRegex = new Regex("[ ]{2,}", RegexOptions.Compiled);

    /// <summary>
    /// For First "John", empty Middle, Last "Smith" and Suffix "Jr.", the first choice is "John
    /// Smith Jr." and the second is "Smith, John". The second choice is skipped when LastName is
    /// blank or equals the whole first choice. FileAs is always reset to the first choice, and the
    /// change is announced explicitly because FileAs is an auto-property.
    /// </summary>
    private void InitializePossibleFileAsValues()
    {
        PossibleFileAsValues.Clear();
        var normalFromName = TrimRegex.Replace($"{FirstName} {MiddleName} {LastName} {Suffix}".Trim(), " ");
        PossibleFileAsValues.Add(normalFromName);
        if (!string.IsNullOrWhiteSpace(LastName)
            && normalFromName != LastName)
        {
            PossibleFileAsValues.Add(TrimRegex.Replace($"{LastName}, {FirstName} {MiddleName}".TrimEnd(), " "));
        }

        FileAs = normalFromName;
        RaisePropertyChanged(nameof(FileAs));
    }
}
