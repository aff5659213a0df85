/*
 * Prism event that carries an IDialogResult after a select dialog closes.
 */
using QuareFen.Framework.Wpf.DialogService;
using Prism.Events;

namespace PDFEditorApp.PubSubEvents
{
    public class SelectDialogClosedEvent : PubSubEvent<IDialogResult>
    {
    }
}
