using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

/// <summary>
/// The links between groups and their contacts, as the account context hands them out.
/// </summary>
public interface IGroupContactRepository : IDataRepository<GroupContact, GroupContactColumn>
{
}
