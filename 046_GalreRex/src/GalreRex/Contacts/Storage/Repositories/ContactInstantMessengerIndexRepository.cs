/*
 * Specializes the generic index repository for ContactInstantMessengerIndex entities, pointing it
 * at the ContactInstantMessengerIndex table and naming ContactId as the entity id column;
 * everything else, including queries, is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactInstantMessengerIndexRepository : IndexEntityRepository<ContactInstantMessengerIndex>
{
    public ContactInstantMessengerIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactInstantMessengerIndex";
    protected override string EntityIdColumnName => "ContactId";
}
