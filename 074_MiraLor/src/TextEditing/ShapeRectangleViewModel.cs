/*
 * Holds the bindable state of a drawn rectangle: its outline points, its dash pattern and its
 * opacity. Every setter hands the new value to SetProperty from MiraLor.ViewModelBase instead of
 * writing the field directly.
 */
using System.Windows;
using System.Windows.Media;

namespace TextEditing
{
    public class ShapeRectangleViewModel : MiraLor.ViewModelBase
    {
        PointCollection framePoints;
        DoubleCollection dashArray;
        /// <summary>
        /// Starts at 1, while both collections start null until a caller assigns them.
        /// </summary>
        private double opacity = 1;

        public PointCollection FramePoints
        {
            get
            {
                return framePoints;
            }
            set
            {
                SetProperty(ref framePoints, value);
            }
        }

        public DoubleCollection DashArray
        {
            get
            {
                return dashArray;
            }
            set
            {
                SetProperty(ref dashArray, value);
            }
        }

        public double Opacity
        {
            get { return opacity; }
            set { SetProperty(ref opacity, value); }
        }
    }
}
