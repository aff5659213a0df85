using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact business addresses. Each row points back to its contact through the
/// ContactId column.
/// </summary>
internal class ContactBusinessAddressIndexRepository : IndexEntityRepository<ContactBusinessAddressIndex>
{
    public ContactBusinessAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactBusinessAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
