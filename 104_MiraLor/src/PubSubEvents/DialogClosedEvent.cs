/*
 * A Prism event without a payload; subscribers receive the bare notification.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
	public class DialogClosedEvent : PubSubEvent
	{
	}
}
