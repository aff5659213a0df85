/*
 * Specializes the generic index repository for ContactHomeAddressIndex entities, pointing it at
 * the ContactHomeAddressIndex table and naming ContactId as the entity id column; everything else
 * is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactHomeAddressIndexRepository : IndexEntityRepository<ContactHomeAddressIndex>
{
    public ContactHomeAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactHomeAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
