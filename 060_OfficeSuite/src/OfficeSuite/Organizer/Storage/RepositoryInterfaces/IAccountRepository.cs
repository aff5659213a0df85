using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Storage.RepositoryInterfaces
{
    /// <summary>
    /// The accounts of the application store.
    /// </summary>
    public interface IAccountRepository : IDataRepository<AccountEntity, AccountEntityColumn>
    {
    }
}
