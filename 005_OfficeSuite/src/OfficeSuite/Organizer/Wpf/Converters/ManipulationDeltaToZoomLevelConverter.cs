/*
 * Converts a manipulation delta event into its horizontal scale factor, which serves as the zoom
 * value.
 */
using System;

using OfficeSuite.Mail.Cef;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public class ManipulationDeltaToZoomLevelConverter : EventArgsConverterBase<ManipulationDeltaEventArgs>
    {
        protected override object Convert(ManipulationDeltaEventArgs args, object parameter)
        {
            return args.ManipulationDelta.Scale.X;
        }
    }
}
