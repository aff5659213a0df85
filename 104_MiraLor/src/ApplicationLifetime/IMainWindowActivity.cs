using System;

namespace MiraLor.ApplicationLifetime
{
    /// <summary>
    /// Broadcasts main window activity events.
    /// </summary>
    public interface IMainWindowActivity
    {
        /// <summary>
        /// Main window is active when the app is in interaction.
        /// </summary>
        event EventHandler Activated;

        /// <summary>
        /// Main window is no active when the app is not in interaction.
        /// </summary>
        event EventHandler Deactivated;

        /// <summary>
        /// True if main window is active.
        /// </summary>
        bool IsActive { get; }
    }
}
