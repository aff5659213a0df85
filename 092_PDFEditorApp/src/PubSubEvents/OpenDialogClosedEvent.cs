/*
 * Declares a Prism pub-sub event whose subscribers receive a single bool value with each publish.
 */
using Prism.Events;

namespace PDFEditorApp.PubSubEvents
{
    public class OpenDialogClosedEvent : PubSubEvent<bool>
    {
    }
}
