using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact email addresses. Each row points back to its contact through the
/// ContactId column.
/// </summary>
internal class ContactEmailIndexRepository : IndexEntityRepository<ContactEmailIndex>
{
    public ContactEmailIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactEmailIndex";
    protected override string EntityIdColumnName => "ContactId";
}
