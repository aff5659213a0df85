/*
 * Holds a rectangle shape's bindable drawing state: frame points, dash pattern and opacity, each
 * stored and then announced by property name.
 */
using System.Windows.Media;
using MiraLor;

namespace PowerPoint
{
    public class ShapeRectangleViewModel : ViewModelBase
    {
        private PointCollection framePoints;
        public PointCollection FramePoints
        {
            get => framePoints;
            set
            {
                framePoints = value;
                // The string must match the property name exactly, or bound views won't refresh.
                NotifyPropertyChanged("FramePoints");
            }
        }

        private DoubleCollection dashArray;
        public DoubleCollection DashArray
        {
            get => dashArray;
            set
            {
                dashArray = value;
                NotifyPropertyChanged("DashArray");
            }
        }

        /// <summary>
        /// Starts fully opaque; the setter has no range check, so values outside 0 to 1 are stored
        /// as given.
        /// </summary>
        private double opacity = 1.0;
        public double Opacity
        {
            get => opacity;
            set 
            {
                opacity = value;
                NotifyPropertyChanged("Opacity");
            }
        }
        public ShapeRectangleViewModel()
        {
        }

    }

}
