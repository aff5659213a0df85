using System;
using System.Collections.ObjectModel;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

/// <summary>
/// A contact as its window edits it: the fields copied back to the stored contact, and whether they changed.
/// </summary>
public interface IContactViewModel
{
    ulong Id { get; }

    Account Account { get; }

    bool CanEdit { get; }

    ObservableCollection<FolderViewModelExtended> Folders { get; }

    FolderViewModelExtended? Folder { get; set; }

    string? FullName { get; set; }

    string? Prefix { get; }

    string? FirstName { get; }

    string? MiddleName { get; }

    string? LastName { get; }

    string? Suffix { get; }

    string? JobTitle { get; set; }

    string? Organization { get; set; }

    string? NickName { get; set; }

    string? FileAs { get; set; }

    string? Comment { get; set; }

    DateTime? Birthday { get; set; }

    ObservableCollection<ContactEmailViewModel> Emails { get; }

    ObservableCollection<ContactPhoneViewModel> Phones { get; }

    ObservableCollection<ContactAddressViewModel> Addresses { get; }

    ContactInstantMessengerViewModel Im { get; }

    ContactUrlViewModel Url { get; }

    bool HasChanges();

    void PersistChanges(ulong newId);
}
