/*
 * Prism pub-sub event with no payload, so subscribers get only the notification and no data.
 */
using Prism.Events;

namespace PDFCommon.PubSubEvents
{
    public class EditTabSelectedEvent : PubSubEvent
    {
    }
}
