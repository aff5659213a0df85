using GalreRex.Contacts.Storage.Persistence;
using GalreRex.Organizer.Data;
using GalreRex.Organizer.Storage.Repositories;
namespace GalreRex.Contacts.Storage.Repositories;

/// <summary>
/// Index table for contact departments. Each row points back to its contact through the ContactId
/// column.
/// </summary>
internal class ContactDepartmentIndexRepository : IndexEntityRepository<ContactDepartmentIndex>
{
    public ContactDepartmentIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactDepartmentIndex";
    protected override string EntityIdColumnName => "ContactId";
}
