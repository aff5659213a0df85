/*
 * Prism pub/sub event carrying a LocalRecentPayload to its subscribers.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
    public class AddLocalRecentEvent : PubSubEvent<LocalRecentPayload>
    {
    }
}
