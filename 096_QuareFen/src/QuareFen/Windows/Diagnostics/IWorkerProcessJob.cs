using System.Diagnostics;

namespace QuareFen.Windows.Diagnostics;

/// <summary>
/// Optional priority-A component of the zero-one model.
/// Gives the Management Service an explicit, verifiable kill boundary when the
/// optional layer above Mechanism 0 has successfully wrapped the process tree.
/// </summary>
public interface IWorkerProcessJob
{
    /// <summary>
    /// When false, workers are not wrapped and TryAssign is not expected to help.
    /// </summary>
    bool IsEnabled { get; }

    /// <summary>
    /// On failure, win32Error holds the native error code.
    /// </summary>
    bool TryAssign(Process worker, out int win32Error);
}
