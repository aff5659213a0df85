/*
 * Filter(object) has the shape of Predicate<object>, so it can be assigned to
 * ICollectionView.Filter as a method group.
 */
namespace OfficeSuite.Organizer.Wpf.Extensions;

public interface IFilter
{
    bool Filter(object item);
}
