namespace GalreRex.Organizer.Wpf.DataVirtualization
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines how to load data.
    /// </summary>
    /// <typeparam name="TViewModel">The type of the view model.</typeparam>
    /// <typeparam name="TItem">The type of the item.</typeparam>
    public interface IDataLoader<TViewModel, TItem>
    {
        /// <summary>
        /// Loads all items.
        /// </summary>
        /// <returns>A task that returns data chunk.</returns>
        Task<IEnumerable<TViewModel>> Load();

        /// <summary>
        /// Loads specific items by ids.
        /// </summary>
        /// <param name="ids">The ids.</param>
        /// <returns>The data.</returns>
        IEnumerable<TViewModel> LoadItems(IEnumerable<int> ids);

        /// <summary>
        /// Gets the comparer.
        /// </summary>
        IComparer<TViewModel> Comparer { get; }

        /// <summary>
        /// Gets the function that filters items.
        /// </summary>
        System.Func<TItem, bool> FilterFunc { get; }

        /// <summary>
        /// Gets the search function.
        /// </summary>
        System.Func<TItem, bool> SearchFunc { get; }
    }
}
