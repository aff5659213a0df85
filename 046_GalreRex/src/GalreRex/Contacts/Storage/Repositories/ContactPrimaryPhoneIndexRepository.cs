/*
 * Specializes the generic index repository for ContactPrimaryPhoneIndex entities, pointing it at
 * the ContactPrimaryPhoneIndex table and naming ContactId as the entity id column; everything else
 * is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactPrimaryPhoneIndexRepository : IndexEntityRepository<ContactPrimaryPhoneIndex>
{
    public ContactPrimaryPhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactPrimaryPhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
