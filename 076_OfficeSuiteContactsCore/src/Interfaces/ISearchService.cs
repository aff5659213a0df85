using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Interfaces;

/// <summary>
/// The contacts account's search (IContactsAccount.Search): the organizer's item search over the
/// account's contacts, as SearchService implements it.
/// </summary>
public interface ISearchService : IItemSearchService
{
}
