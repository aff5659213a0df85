/*
 * Event arguments preset to ContextPopupService.ShowFloatingToolbarEvent, so raising them needs no
 * separate routed-event argument.
 */
using System.Windows;

namespace MiraLor
{
    public class ShowFloatingToolbarEventArgs : RoutedEventArgs
    {
        public ShowFloatingToolbarEventArgs() : base(ContextPopupService.ShowFloatingToolbarEvent)
        {
            
        }
    }
}
