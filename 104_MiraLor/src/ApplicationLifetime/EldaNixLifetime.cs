/*
 * Exposes the main window's activation events and state, and application shutdown, by forwarding
 * to EldaNix.Current.
 */
using System;

namespace MiraLor.ApplicationLifetime
{
    class EldaNixLifetime : IApplicationLifetime, IMainWindowActivity
    {
        public event EventHandler Activated
        {
            add { EldaNix.Current.MainWindow.Activated += value; }
            remove { EldaNix.Current.MainWindow.Activated -= value; }
        }

        public event EventHandler Deactivated
        {
            add { EldaNix.Current.MainWindow.Deactivated += value; }
            remove { EldaNix.Current.MainWindow.Deactivated -= value; }
        }

        /// <summary>
        /// Reports false when there is no current instance or no main window.
        /// </summary>
        public bool IsActive => EldaNix.Current?.MainWindow?.IsActive == true;

        public void Shutdown()
        {
            EldaNix.Current.Shutdown();
        }
    }
}
