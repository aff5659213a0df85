/*
 * Adds an IsGraceful flag to the callout popup event data.
 */
namespace QuareFen.Wpf.Controls.Callouts
{
    public class CalloutPopupClosedEventArgs : CalloutPopupEventArgs
    {
        public bool IsGraceful { get; set; }
    }
}
