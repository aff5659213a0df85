/*
 * Exposes the ExecutionPriority of an item that can be prioritized.
 */
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.Sync.Priority
{
    public interface IPriorityItem
    {
        ExecutionPriority Priority { get; }
    }
}
