/*
 * Turns a touch manipulation step into a zoom value by returning only its horizontal scale factor,
 * so a pinch that doubles the width yields 2.0.
 */
using OfficeSuite.Organizer.Wpf.Converters;
using OfficeSuite.Mail.Cef;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Converters
{
    public class ManipulationDeltaToZoomLevelConverter : EventArgsConverterBase<ManipulationDeltaEventArgs>
    {
        protected override object Convert(ManipulationDeltaEventArgs args, object parameter)
        {
            return args.ManipulationDelta.Scale.X;
        }
    }
}
