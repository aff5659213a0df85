using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact postal codes. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactPostalCodeIndexRepository : IndexEntityRepository<ContactPostalCodeIndex>
{
    public ContactPostalCodeIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactPostalCodeIndex";
    protected override string EntityIdColumnName => "ContactId";
}
