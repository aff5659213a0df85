/*
 * A payload-free Prism event, published and received through the event aggregator.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
	public class DialogHiddenEvent : PubSubEvent { }
}
