/*
 * Data-less event message; its type alone is the signal to subscribers.
 */
namespace SynchronizerApp.Messages
{
    public class PeriodicUpdateEvent
    {
        public PeriodicUpdateEvent()
        {
        }
    }
}
