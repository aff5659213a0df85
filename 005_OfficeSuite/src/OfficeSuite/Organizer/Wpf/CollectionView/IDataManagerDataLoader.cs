/*
 * Loads entities carrying an id and an account from the database per list query options; the token
 * lets callers cancel.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System.Threading;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Wpf.Core;

    public interface IDataManagerDataLoader<TEntity>
        where TEntity : class, IHasId, IHasAccount
    {
        DataManagerLoaderResult<TEntity> LoadFromDatabase(ListQueryOptions options, CancellationToken cancellationToken);
    }
}
