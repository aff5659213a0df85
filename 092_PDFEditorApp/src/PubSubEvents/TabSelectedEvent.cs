/*
 * Declares a Prism pub-sub event whose payload is the PDfExtraTab instance handed to subscribers.
 */
using PDFEditorApp.Views.Ribbon.Tabs;
using Prism.Events;

namespace PDFEditorApp.PubSubEvents
{
    public class TabSelectedEvent : PubSubEvent<PDfExtraTab>
    {
    }
}
