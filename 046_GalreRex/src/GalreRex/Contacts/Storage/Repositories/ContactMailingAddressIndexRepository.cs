/*
 * Specializes the generic index repository for ContactMailingAddressIndex entities, pointing it at
 * the ContactMailingAddressIndex table and naming ContactId as the entity id column; everything
 * else is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactMailingAddressIndexRepository : IndexEntityRepository<ContactMailingAddressIndex>
{
    public ContactMailingAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactMailingAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
