using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact phone numbers. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactPhoneIndexRepository : IndexEntityRepository<ContactPhoneIndex>
{
    public ContactPhoneIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactPhoneIndex";
    protected override string EntityIdColumnName => "ContactId";
}
