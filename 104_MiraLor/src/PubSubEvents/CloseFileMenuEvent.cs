/*
 * A Prism event that carries no payload, only the signal itself.
 */
using Prism.Events;

namespace MiraLor.PubSubEvents
{
	public class CloseFileMenuEvent : PubSubEvent
	{
	}
}
