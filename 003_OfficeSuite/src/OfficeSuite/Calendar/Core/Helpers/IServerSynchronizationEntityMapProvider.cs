/*
 * Reports whether a database entity has properties that server synchronization can update.
 */
namespace OfficeSuite.Calendar.Core.Helpers
{
    using OfficeSuite.Storage.Data;

    public interface IServerSynchronizationEntityMapProvider
    {
        bool ContainsUpdatableProperties<TEntity>(TEntity entity)
            where TEntity : BaseDbEntity;
    }
}
