using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact last names. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactLastNameIndexRepository : IndexEntityRepository<ContactLastNameIndex>
{
    public ContactLastNameIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactLastNameIndex";
    protected override string EntityIdColumnName => "ContactId";
}
