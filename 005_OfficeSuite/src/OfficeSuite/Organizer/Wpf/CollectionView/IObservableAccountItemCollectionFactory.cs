/*
 * Creates an observable account item collection from list query and folder options, a highlight
 * supporter, and a sort direction and type.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Enums;
    using OfficeSuite.Organizer.Wpf.ViewModels;

    public interface IObservableAccountItemCollectionFactory<TViewModel>
    {
        IObservableAccountItemCollection<TViewModel> CreateCollection(
            ListQueryOptions listQueryOptions,
            FolderOptions folderOptions,
            ISupportHighlights supportHighlights,
            SortDirection sortDirection,
            SortType sortType);
    }
}
