/*
 * Routed event data that carries the result value of a dialog button click up the element tree to
 * handlers.
 */
using System.Windows;

namespace QuareFen.Wpf.Dialogs
{
    public class DialogWindowButtonClickedEventArgs : RoutedEventArgs
    {
        public DialogWindowButtonClickedEventArgs(RoutedEvent routedEvent, object messageBoxResult)
            : base(routedEvent)
        {
            MessageBoxResult = messageBoxResult;
        }

        /// <summary>
        /// Typed as object and stored unchanged, so handlers must cast it and may receive null.
        /// </summary>
        public object MessageBoxResult { get; }
    }
}
