using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact home addresses. Each row points back to its contact through the
/// ContactId column.
/// </summary>
internal class ContactHomeAddressIndexRepository : IndexEntityRepository<ContactHomeAddressIndex>
{
    public ContactHomeAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactHomeAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
