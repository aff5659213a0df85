/*
 * Activates and deactivates a fixed set of worker services. Both calls must run on the main
 * thread, which the dispatcher checks first.
 */
using System.Linq;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;

namespace OfficeSuite.Organizer.Core.Services;

internal class WorkersManager : IWorkersManager, IActivatable
{
    public WorkersManager(
        IDispatcher mainThreadDispatcher,
        IEnumerable<IWorkerService> workerServices)
    {
        // Enumerates the injected sequence once into a list, so later calls reuse the same worker
        // instances.
        services = workerServices.ToList();
        this.mainThreadDispatcher = mainThreadDispatcher;
    }

    public void Activate()
    {
        mainThreadDispatcher.VerifyAccess();

        foreach (var service in services)
        {
            // Activation skips workers that are already active, but deactivation calls every
            // worker whatever its state.
            if (!service.IsActive)
            {
                service.Activate();
            }
        }
    }

    public void Deactivate()
    {
        mainThreadDispatcher.VerifyAccess();

        foreach (var service in services)
        {
            service.Deactivate();
        }
    }

    private readonly IEnumerable<IWorkerService> services;
    private readonly IDispatcher mainThreadDispatcher;
}
