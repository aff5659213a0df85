/*
 * Specializes the generic index repository for ContactHomePhoneIndex entities, pointing it at the
 * ContactHomePhoneIndex table and naming ContactId as the entity id column; all other behavior is
 * inherited.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactHomePhoneIndexRepository : IndexEntityRepository<ContactHomePhoneIndex>
{
    public ContactHomePhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactHomePhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
