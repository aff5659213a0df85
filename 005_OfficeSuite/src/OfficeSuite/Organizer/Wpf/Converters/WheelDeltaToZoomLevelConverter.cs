/*
 * Converts a mouse wheel event into a zoom step, but only while Ctrl is held; otherwise it returns
 * null.
 */
using System;

using OfficeSuite.Cef;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public class WheelDeltaToZoomLevelConverter : EventArgsConverterBase<MouseWheelEventArgs>
    {
        protected override object Convert(MouseWheelEventArgs args, object parameter)
        {
            if (args.CtrlKeyDown)
            {
                // One notch of 120 gives 10, and -240 gives -20.
                return args.Delta / 120d * 10d;
            }

            return null;
        }
    }
}
