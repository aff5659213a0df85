/*
 * A Prism pub-sub event with no payload, published and subscribed through the event aggregator.
 */
using Prism.Events;

namespace PDFCommon.PubSubEvents
{
    public class ReadModeClosedEvent : PubSubEvent { }
}
