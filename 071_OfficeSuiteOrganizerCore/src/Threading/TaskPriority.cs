/*
 * Task priority levels with fixed integer values from 0 to 3.
 */
namespace OfficeSuite.Organizer.Core.Threading
{
    public enum TaskPriority
    {
        Low = 0,
        Normal = 1,
        High = 2,
        Medium = 3
    }
}
