/*
 * Marker message with no fields; receiving it is the whole signal.
 */
namespace SynchronizerApp.Messages
{
    public class ShowSetupRequestedEvent
    {
    }
}
