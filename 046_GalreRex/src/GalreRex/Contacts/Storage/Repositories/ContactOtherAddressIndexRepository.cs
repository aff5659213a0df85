using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact other addresses. Each row points back to its contact through the
/// ContactId column.
/// </summary>
internal class ContactOtherAddressIndexRepository : IndexEntityRepository<ContactOtherAddressIndex>
{
    public ContactOtherAddressIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactOtherAddressIndex";
    protected override string EntityIdColumnName => "ContactId";
}
