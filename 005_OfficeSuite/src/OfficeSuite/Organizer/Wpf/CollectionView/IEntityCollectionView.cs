/*
 * A WPF collection view with change notices that adds or updates entities and finds or removes
 * them by account and id.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System.Collections.Specialized;
    using System.ComponentModel;
    using OfficeSuite.Organizer.Common.Data;

    public interface IEntityCollectionView<TEntity> : ICollectionView, INotifyCollectionChanged
    {
        void Update(TEntity entity);

        void Add(TEntity entity);

        void Remove(Account account, int id);

        bool Contains(Account account, int id);
    }
}
