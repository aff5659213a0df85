/*
 * Declares a styled control that ignores hit testing, used as WidgetEditView's template overlay.
 */
using System.Windows;
using System.Windows.Controls;

namespace PDF.Controls.Annotations
{
    class WidgetEditOverlay : Control
    {
        public WidgetEditOverlay()
        { 
            IsHitTestVisible = false;
            DefaultStyleKey = typeof(WidgetEditOverlay);
        }
    }
}
