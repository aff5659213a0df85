/*
 * Specializes the generic index repository for ContactMobilePhoneIndex entities, pointing it at
 * the ContactMobilePhoneIndex table and naming ContactId as the entity id column; everything else
 * is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactMobilePhoneIndexRepository : IndexEntityRepository<ContactMobilePhoneIndex>
{
    public ContactMobilePhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactMobilePhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
