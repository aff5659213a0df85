/*
 * Turns a mouse wheel event into a zoom step, or null when Ctrl is not held.
 */
using OfficeSuite.Organizer.Wpf.Converters;
using OfficeSuite.Cef;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Converters
{
    public class WheelDeltaToZoomLevelConverter : EventArgsConverterBase<MouseWheelEventArgs>
    {
        protected override object Convert(MouseWheelEventArgs args, object parameter)
        {
            // One wheel notch of 120 gives 10, and a delta of -240 gives -20.
            if (args.CtrlKeyDown)
                return (double)args.Delta / 120 * 10;
            else
                return null;
        }
    }
}
