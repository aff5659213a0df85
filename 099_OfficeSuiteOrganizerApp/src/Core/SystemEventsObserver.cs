/*
 * Relays Windows power-mode changes to subscribers as the organizer's own event type while active.
 * Activate subscribes to SystemEvents.PowerModeChanged and Deactivate unsubscribes; IsActive
 * guards both, so repeated calls neither add the handler twice nor remove one that was never
 * added.
 */
using Microsoft.Win32;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;
using System;
using QuareFen.Core.Contracts;

namespace OfficeSuite.Organizer.App.Core
{
    /// <summary>
    /// A worker that observes system events.
    /// </summary>    
    internal class SystemEventsObserver : IWorkerService, IActivatable, Organizer.Core.ISystemEvents
    {
        public bool IsActive { get; private set; }

        public event EventHandler<Organizer.Core.EventArguments.PowerModeChangedEventArgs> PowerModeChanged;

        public void Activate()
        {
            if (IsActive == false)
            {
                this.IsActive = true;
                // SystemEvents is static, so this subscription keeps the observer referenced until
                // Deactivate.
                SystemEvents.PowerModeChanged += OnPowerChange;
            }
        }

        private void OnPowerChange(object sender, PowerModeChangedEventArgs e)
        {
            // The mode is converted by numeric cast, so both enums must keep matching values.
            this.PowerModeChanged?.Invoke(this, new Organizer.Core.EventArguments.PowerModeChangedEventArgs((Organizer.Core.EventArguments.PowerModes)e.Mode));
        }

        public void Deactivate()
        {
            if (IsActive == true)
            {
                this.IsActive = false;
                SystemEvents.PowerModeChanged -= OnPowerChange;
            }
        }
    }
}
