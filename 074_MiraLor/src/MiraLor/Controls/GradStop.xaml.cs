/*
 * A round marker for one gradient stop. It holds an offset that its owner uses to place it, a
 * bindable Selected flag, and a write-only Color that repaints the inner circle with a new solid
 * brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for GradStop.xaml
    /// </summary>
    public partial class GradStop : UserControl
    {
        public const double GradStopSize = 16;

        /// <summary>
        /// This is a plain property with no change notification, so whoever changes it must
        /// reposition the markers afterwards.
        /// </summary>
        public double Offset { get; set; }

        public GradStop()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(GradStop),
            new PropertyMetadata(false));

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public Color Color
        {
            set
            {
                InnerCircle.Fill = new SolidColorBrush(value);
            }
        }
    }
}
