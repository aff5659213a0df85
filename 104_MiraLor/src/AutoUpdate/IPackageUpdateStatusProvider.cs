using Windows.System;

namespace MiraLor.AutoUpdate
{
    /// <summary>
    /// Both members are read-only, so callers can only query status through this contract.
    /// </summary>
    public interface IPackageUpdateStatusProvider
    {
        /// <summary>
        /// If true, Windows updates the package automatically when the data connection is available.
        /// </summary>
        bool AreAutomaticUpdatesEnabled { get; }

        bool IsUpdatePendingRestart { get; }
    }
}
