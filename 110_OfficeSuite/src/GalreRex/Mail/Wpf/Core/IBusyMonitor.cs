/*
 * Counts busy work through increment and decrement calls that are meant to be paired.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public interface IBusyMonitor
    {
        void IncrementBusyCounter();

        void DecrementBusyCounter();
    }
}
