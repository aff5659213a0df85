/*
 * Prism pub/sub event carrying a DriveRecentPayload to its subscribers.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
    public class AddDriveRecentEvent : PubSubEvent<DriveRecentPayload>
    {
    }
}
