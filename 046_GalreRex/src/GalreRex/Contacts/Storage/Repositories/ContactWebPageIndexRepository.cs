/*
 * Specializes the generic index repository for ContactWebPageIndex entities, pointing it at the
 * ContactWebPageIndex table and naming ContactId as the entity id column; all other behavior is
 * inherited.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactWebPageIndexRepository : IndexEntityRepository<ContactWebPageIndex>
{
    public ContactWebPageIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactWebPageIndex";
    protected override string EntityIdColumnName => "ContactId";
}
