/*
 * Declares a Prism pub-sub event that carries no payload. Subscribers only learn that it fired.
 */
using Prism.Events;

namespace PDFEditorApp.PubSubEvents
{
    public class ClipboardContentChangedEvent : PubSubEvent
    {
    }
}
