/*
 * An account item collection that also signals count changes, can be disposed, and builds
 * collection views.
 */
namespace OfficeSuite.Organizer.Wpf.CollectionView
{
    using System;
    using System.ComponentModel;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Wpf.Enums;

    public interface IObservableAccountItemCollection<TViewModel> : IAccountItemCollection<TViewModel>, IDisposable
    {
        event EventHandler<EventArgs> CountChanged;

        /// <summary>
        /// Builds a view with the given sort type, sort direction and selected item.
        /// </summary>
        ICollectionView CreateCollectionView(
            SortDirection sortDirection,
            AccountItem selectedAccountMessage,
            SortType sortType);
    }
}
