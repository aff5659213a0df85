/*
 * Read access to ContactMinData, keyed by ListItemId when fetched by a set of ids.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces
{
    public interface IContactMinDataRepository
    {
        Dictionary<ListItemId, ContactMinData> GetContactMinData(IEnumerable<ulong> ids);
        /// <summary>
        /// Returns each matching contact as an array of IComparable values, filtered by a raw where
        /// string and ordered by the given sort properties.
        /// </summary>
        List<IComparable[]> GetContacts(SortProperty[] sortProperties, string where);
        List<ContactMinData> FindByDisplayNameOrEmailStartingWith(string name);
        List<ContactMinData> ToList();
        ContactMinData Find(ulong id);
    }
}
