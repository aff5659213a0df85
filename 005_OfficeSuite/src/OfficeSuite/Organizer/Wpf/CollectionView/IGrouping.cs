/*
 * Group collapse and expand events, plus a lookup of the group that holds an item.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    public interface IGrouping<TGroup, TItem> : IGroupObservable<TGroup>
        where TGroup : IGroup<TItem>
        where TItem : class
    {
        TGroup Get(TItem item);
    }
}
