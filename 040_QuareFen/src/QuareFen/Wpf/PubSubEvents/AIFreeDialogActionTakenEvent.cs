using Prism.Events;

namespace QuareFen.Wpf.PubSubEvents
{
    /// <summary>
    /// Published when the user acts on the free-AI announcement dialog; the free-AI callout waits
    /// for it before it shows.
    /// </summary>
    public class AIFreeDialogActionTakenEvent : PubSubEvent
    {
    }
}
