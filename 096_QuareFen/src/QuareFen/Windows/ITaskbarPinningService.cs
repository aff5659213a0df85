using System.Threading.Tasks;

namespace QuareFen.Windows;

/// <summary>
/// Abstracts IAppCommunicator's taskbar-pinning operations so the rest of the codebase
/// doesn't reference the QuareFen.BrivoVia package directly. Mirrors the pattern
/// established by ITaskbarPinUnpinner for the BrivoVia COM packages.
/// </summary>
public interface ITaskbarPinningService
{
    /// <summary>True when Windows supports the IAppCommunicator APIs (Win11 22000+).</summary>
    bool IsSupported { get; }

    /// <summary>True when the OS/environment allows pinning (policy, executable path, etc.).</summary>
    bool IsPinningAllowed { get; }

    /// <summary>True when the current AppUserModelID is already pinned to the user's taskbar.</summary>
    Task<bool> IsCurrentAppPinnedAsync();

    /// <summary>
    /// Asks Windows to pin the current AppUserModelID to the user's taskbar if not already pinned.
    /// May show a system dialog asking the user to confirm.
    /// No-op when <see cref="IsSupported"/> is false.
    /// </summary>
    Task RequestPinCurrentAppIfNotPinnedAsync();
}
