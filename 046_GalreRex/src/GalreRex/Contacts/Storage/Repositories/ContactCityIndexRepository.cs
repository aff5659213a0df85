using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact cities. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactCityIndexRepository : IndexEntityRepository<ContactCityIndex>
{
    public ContactCityIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactCityIndex";
    protected override string EntityIdColumnName => "ContactId";
}
