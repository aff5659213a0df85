/*
 * A contact row in the address book; it counts as able to receive email whenever its Email is
 * neither null nor empty.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;

public class ContactEntryViewModel : AddressbookEntryViewModel
{
    internal override bool CanReceiveEmail => !string.IsNullOrEmpty(Email);

    public ContactEntryViewModel(Account account, ulong folderId, ulong id, string email, string displayName, bool canEdit)
        : base(account, folderId, id, email, displayName, canEdit)
    {
    }
}
