/*
 * Prism event with no payload, raised when a tools dialog closes.
 */
using Prism.Events;

namespace PDFEditorApp.PubSubEvents
{
    public class ToolsDialogClosedEvent : PubSubEvent
    {
    }
}
