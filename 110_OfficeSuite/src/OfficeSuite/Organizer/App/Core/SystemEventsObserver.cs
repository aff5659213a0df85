/*
 * Relays operating-system power-mode changes to its own subscribers while active, converting the
 * arguments into the app's own event type. Activate and Deactivate guard on IsActive, so the
 * static SystemEvents handler is attached at most once and detached only if it is attached.
 */
using Microsoft.Win32;
using System;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;

namespace OfficeSuite.Organizer.App.Core
{
    class SystemEventsObserver : IWorkerService, IActivatable, ISystemEvents
    {
        public bool IsActive { get; private set; }

        public event EventHandler<OfficeSuite.Organizer.Core.EventArguments.PowerModeChangedEventArgs> PowerModeChanged;

        public void Activate()
        {
            if (!this.IsActive)
            {
                this.IsActive = true;
                SystemEvents.PowerModeChanged += OnPowerChange;
            }
        }

        private void OnPowerChange(object sender, PowerModeChangedEventArgs e)
        {
            // The mode is converted by a numeric cast, so the app's PowerModes enum must keep the
            // same values as the system's enum.
            this.PowerModeChanged?.Invoke(this, new OfficeSuite.Organizer.Core.EventArguments.PowerModeChangedEventArgs((OfficeSuite.Organizer.Core.EventArguments.PowerModes)e.Mode));
        }

        public void Deactivate()
        {
            if (this.IsActive)
            {
                this.IsActive = false;
                SystemEvents.PowerModeChanged -= OnPowerChange;
            }
        }
    }
}
