/*
 * Switches the worker services passed to the constructor on and off as a group.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;

namespace OfficeSuite.Organizer.Wpf.Services
{
    internal class WorkersManager : IWorkersManager, IActivatable
    {
        private readonly IEnumerable<IWorkerService> services;

        public WorkersManager(IEnumerable<IWorkerService> workerServices)
        {
            services = workerServices;
        }

        public void Activate()
        {
            foreach (var service in services)
            {
                // Services that are already active are skipped, so Activate is not called on them
                // a second time.
                if (!service.IsActive)
                {
                    service.Activate();
                }
            }
        }

        public void Deactivate()
        {
            foreach (var service in services)
            {
                // Deactivate runs on every service, whatever its IsActive state.
                service.Deactivate();
            }
        }
    }
}
