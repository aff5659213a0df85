/*
 * Pins an app list entry as a tile asynchronously, taking a cancellation token and reporting
 * success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;

namespace QuareFen.Windows;

public interface IPrimaryTileService
{
    Task<bool> PinAsync(AppListEntry appListEntry, CancellationToken cancellationToken);
}
