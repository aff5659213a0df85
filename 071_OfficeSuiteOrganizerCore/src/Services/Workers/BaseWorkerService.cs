using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;

namespace OfficeSuite.Organizer.Core.Services.Workers;

public abstract class BaseWorkerService : IWorkerService
{
    protected BaseWorkerService()
    {
        // No initialization or any other code that assumes is happening on the UI thread.
        // Actual initialization work should happen on Activate and TStart if the BaseWorkerService instance is on an UI context.
        // See IWorkerService comments about the workers being created on UI threads.
    }

    public bool IsActive { get; private set; }

    /// <summary>
    /// IsActive is set before ActivateInternal runs, so an override already sees the worker as
    /// active.
    /// </summary>
    public void Activate()
    {
        IsActive = true;
        ActivateInternal();
    }

    protected virtual void ActivateInternal() { }

    public void Deactivate()
    {
        // DeactivateInternal runs while IsActive is still true. If it throws, IsActive stays true.
        DeactivateInternal();
        IsActive = false;
    }

    protected virtual void DeactivateInternal() { }
}
