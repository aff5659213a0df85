/*
 * Prism pub/sub event carrying a SharedLinkRecentPayload to its subscribers.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
    public class AddSharedLinkRecentEvent : PubSubEvent<SharedLinkRecentPayload>
    {
    }
}
