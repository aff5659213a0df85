/*
 * Specializes the generic index repository for ContactPostalCodeIndex entities, pointing it at the
 * ContactPostalCodeIndex table and naming ContactId as the entity id column; everything else is
 * inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactPostalCodeIndexRepository : IndexEntityRepository<ContactPostalCodeIndex>
{
    public ContactPostalCodeIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactPostalCodeIndex";
    protected override string EntityIdColumnName => "ContactId";
}
