/*
 * Starts processes by ProcessType: one call launches only when that type is not already running,
 * another launches unconditionally, and a third checks whether the type is running. Both launch
 * calls report success as a bool and default their token to none.
 */
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Windows.Diagnostics;

namespace QuareFen.Windows;

public interface IProcessLauncher
{
    Task<bool> LaunchIfNotAlreadyRunningAsync(ProcessType processType, CancellationToken cancellationToken = default);
    
    Task<bool> LaunchAsync(ProcessType processType, CancellationToken cancellationToken = default);
    
    bool IsProcessTypeRunning(ProcessType processType);
}
