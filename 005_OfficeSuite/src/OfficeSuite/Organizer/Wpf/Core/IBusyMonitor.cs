/*
 * Raises and lowers a busy counter through two separate calls.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public interface IBusyMonitor
{
    void IncrementBusyCounter();

    void DecrementBusyCounter();
}
