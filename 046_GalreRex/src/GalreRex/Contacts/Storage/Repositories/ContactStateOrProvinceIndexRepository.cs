/*
 * Specializes the generic index repository for ContactStateOrProvinceIndex entities, pointing it
 * at the ContactStateOrProvinceIndex table and naming ContactId as the entity id column;
 * everything else is inherited from the base.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactStateOrProvinceIndexRepository : IndexEntityRepository<ContactStateOrProvinceIndex>
{
    public ContactStateOrProvinceIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactStateOrProvinceIndex";
    protected override string EntityIdColumnName => "ContactId";
}
