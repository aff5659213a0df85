/*
 * Declares small contracts shared by view models and windows. They cover filtering entities by
 * query options, list view models that expose a count and build sorted views, highlight lookup,
 * cancelling a migration step and closing a window asynchronously. The contracts sit in three
 * namespaces, each beside the types that use it.
 */
using System.ComponentModel;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Windows;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Interfaces
{
    public interface IQueryOptionsFilter<TEntity>
    {
        /// <summary>
        /// Returns a read-only list built from any enumerable of entities, so callers get a fixed
        /// result.
        /// </summary>
        IReadOnlyList<TEntity> Filter(IEnumerable<TEntity> entities, QueryOptions options, bool includeFilterColumns);
    }
}

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public interface IListViewModelBase
    {
        int Count { get; }

        /// <summary>
        /// Each call builds a fresh view sorted by the given direction and sort type.
        /// </summary>
        ICollectionView CreateView(OfficeSuite.Framework.SortDirection sortDirection, SortType sortType);

        event EventHandler<EventArgs> CountChanged;
        /// <summary>
        /// CountChanged and InvalidationRequired are separate events, so a listener can react to a
        /// size change apart from a request to refresh.
        /// </summary>
        event EventHandler<EventArgs> InvalidationRequired;
    }

    public interface ISupportHighlights
    {
        IEnumerable<string> GetHighlights(params string[] fields);
    }

    namespace AccountMigration
    {
        public interface ICancelable
        {
            void Cancel();
        }
    }
}

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public interface IAsyncClosable
    {
        /// <summary>
        /// Both flags travel with the close call, so one close path can serve an ordinary close and
        /// a session end.
        /// </summary>
        Task CloseAsync(bool notifyObservers, bool sessionEnding);
    }
}
