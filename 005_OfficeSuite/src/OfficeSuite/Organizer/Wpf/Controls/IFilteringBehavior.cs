using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// Defines a filtering mechanism that are able to filter items in the <see cref="ListView"/>.
/// </summary>
public interface IFilteringBehavior
{
    /// <summary>
    /// Filters the items based on a specific <paramref name="searchText"/>.
    /// </summary>
    /// <remarks>
    /// Item is the <see cref="ListViewItem.DataContext"/> of each <see cref="ListViewItem"/> in the <see cref="ListView.Items"/> or all items contained in the <see cref="Selector.ItemsSource"/>.
    /// </remarks>
    Task FilterItems(string? searchText, CancellationToken cancellationToken);
}
