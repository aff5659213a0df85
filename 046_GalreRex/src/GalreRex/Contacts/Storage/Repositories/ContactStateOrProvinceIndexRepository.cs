using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact states or provinces. Each row points back to its contact through the
/// ContactId column.
/// </summary>
internal class ContactStateOrProvinceIndexRepository : IndexEntityRepository<ContactStateOrProvinceIndex>
{
    public ContactStateOrProvinceIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactStateOrProvinceIndex";
    protected override string EntityIdColumnName => "ContactId";
}
