using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The sheet's zoom as a factor (1 is 100%), which the sheet view and the font sizes shown in the ribbon follow;
    /// the zoom commands set it (a percentage) or change it by a step (percentage points).
    /// </summary>
    public class ZoomViewModel : INotifyPropertyChanged
    {
        private double zoom = 1.0;

        public event PropertyChangedEventHandler PropertyChanged;

        public double Zoom
        {
            get => zoom;
            set
            {
                if (zoom != value)
                {
                    zoom = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Zoom)));
                    GlobalControlEvents.OnZoomChanged(this, EventArgs.Empty);
                }
            }
        }

        internal void DoSetZoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (TryGetPercent(e.Parameter, out double percent))
            {
                Zoom = percent / 100.0;
                e.Handled = true;
            }
        }

        internal void DoChangeZoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (TryGetPercent(e.Parameter, out double step))
            {
                Zoom = Math.Round(Zoom * 100.0 + step) / 100.0;
                e.Handled = true;
            }
        }

        internal void CanChangeZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private static bool TryGetPercent(object parameter, out double percent)
        {
            percent = 0;
            return parameter != null && double.TryParse(Convert.ToString(parameter, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out percent);
        }
    }
}
