/*
 * Declares a contract for classifying integer event priorities and for supplying the high, low,
 * normal and undefined priority values.
 */
namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface IEventPriorityService
    {
        bool IsHighPriority(int priority);

        bool IsLowPriority(int priority);

        int GetHighPriority();

        int GetLowPriority();

        int GetUndefinedPriority();

        int GetNormalPriority();
    }
}
