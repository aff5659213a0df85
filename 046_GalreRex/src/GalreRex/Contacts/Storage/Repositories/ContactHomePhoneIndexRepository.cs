using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact home phones. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactHomePhoneIndexRepository : IndexEntityRepository<ContactHomePhoneIndex>
{
    public ContactHomePhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactHomePhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
