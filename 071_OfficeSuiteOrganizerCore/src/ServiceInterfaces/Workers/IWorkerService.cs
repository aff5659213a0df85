/*
 * Extends IActivatable with a read-only IsActive flag for worker services.
 */
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces.Workers
{
    public interface IWorkerService : IActivatable
    {
        bool IsActive { get; }
    }
}
