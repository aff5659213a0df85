/*
 * Defines a one-method contract for handing a Task to an implementing container.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IShutdownTaskContainer
    {
        void AddShutdownTask(Task task);
    }
}
