/*
 * Specializes the generic index repository for ContactBusinessAddressIndex entities, pointing it
 * at the ContactBusinessAddressIndex table and naming ContactId as the entity id column;
 * everything else is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactBusinessAddressIndexRepository : IndexEntityRepository<ContactBusinessAddressIndex>
{
    public ContactBusinessAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactBusinessAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
