/*
 * A Prism event that carries no data, used purely as a signal.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
	public class ReloadFileMenuOptionsEvent : PubSubEvent
	{
	}
}
