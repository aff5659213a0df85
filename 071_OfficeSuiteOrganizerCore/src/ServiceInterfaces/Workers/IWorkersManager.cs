using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces.Workers
{
    /// <summary>
    /// Activates and deactivates all the worker services together.
    /// </summary>
    public interface IWorkersManager : IActivatable
    {
    }
}
