using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact nicknames. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactNickNameIndexRepository : IndexEntityRepository<ContactNickNameIndex>
{
    public ContactNickNameIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactNickNameIndex";
    protected override string EntityIdColumnName => "ContactId";
}
