/*
 * Prism pub/sub event with no payload; subscribers react only to its publication.
 */
using Prism.Events;

namespace MiraLor.EventArguments;

public class RecoveryListLoadRequestEvent : PubSubEvent
{
}
