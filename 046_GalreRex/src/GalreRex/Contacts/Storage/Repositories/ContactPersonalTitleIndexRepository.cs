/*
 * Specializes the generic index repository for ContactPersonalTitleIndex entities, pointing it at
 * the ContactPersonalTitleIndex table and naming ContactId as the entity id column; everything
 * else is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactPersonalTitleIndexRepository : IndexEntityRepository<ContactPersonalTitleIndex>
{
    public ContactPersonalTitleIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactPersonalTitleIndex";
    protected override string EntityIdColumnName => "ContactId";
}
