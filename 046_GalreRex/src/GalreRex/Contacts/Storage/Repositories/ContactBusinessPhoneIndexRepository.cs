using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact business phones. Each row points back to its contact through the
/// ContactId column.
/// </summary>
internal class ContactBusinessPhoneIndexRepository : IndexEntityRepository<ContactBusinessPhoneIndex>
{
    public ContactBusinessPhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactBusinessPhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
