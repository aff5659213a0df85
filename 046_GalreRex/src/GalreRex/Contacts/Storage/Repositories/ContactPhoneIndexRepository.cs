/*
 * Specializes the generic index repository for ContactPhoneIndex entities, pointing it at the
 * ContactPhoneIndex table and naming ContactId as the entity id column; all other behavior is
 * inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactPhoneIndexRepository : IndexEntityRepository<ContactPhoneIndex>
{
    public ContactPhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactPhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
