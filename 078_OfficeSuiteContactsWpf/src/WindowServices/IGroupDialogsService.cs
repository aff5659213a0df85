using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Wpf.WindowServices;

/// <summary>
/// The dialogs that the group editor opens: the address book to pick members from, and a new
/// contact to add as a member.
/// </summary>
public interface IGroupDialogsService
{
    IEnumerable<KeyValuePair<Account, Contact>> ShowAddressbook();

    Task<IContactViewModel> ShowNewContactWindow(ulong folderId, Account account);
}
