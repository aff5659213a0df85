/*
 * Declares a Prism pub-sub event with no payload, for subscribers that only need to know it fired.
 */
using Prism.Events;

namespace PDFEditorApp.PubSubEvents
{
    public class DialogHiddenEvent : PubSubEvent
    {
    }
}
