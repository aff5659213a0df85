/*
 * Makes sure the package's shortcuts exist, asynchronously and with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows.Shortcuts;

public interface IWindowsPackageShortcutsManager
{
    Task EnsureShortcutsAsync(CancellationToken cancellationToken);
}
