/*
 * Specializes the generic index repository for ContactOtherAddressIndex entities, pointing it at
 * the ContactOtherAddressIndex table and naming ContactId as the entity id column; everything else
 * is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactOtherAddressIndexRepository : IndexEntityRepository<ContactOtherAddressIndex>
{
    public ContactOtherAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactOtherAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
