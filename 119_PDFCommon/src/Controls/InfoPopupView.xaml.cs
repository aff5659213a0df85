/*
 * A user control that exposes an image and a text as bindable dependency properties and computes
 * where its popup opens next to its target element. The placement method reads a flow-direction
 * resource and puts the popup on the target's right, or mirrored to its left, centred vertically
 * in both cases.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PDFCommon.Controls
{
    public partial class InfoPopupView : UserControl
    {
        public static readonly DependencyProperty InfoImageProperty =
            DependencyProperty.Register(nameof(InfoImage), typeof(ImageSource), typeof(InfoPopupView));

        public ImageSource InfoImage
        {
            get => (ImageSource)GetValue(InfoImageProperty);
            set => SetValue(InfoImageProperty, value);
        }

        public static readonly DependencyProperty PopupTextProperty =
            DependencyProperty.Register(nameof(PopupText), typeof(string), typeof(InfoPopupView));

        public string PopupText
        {
            get => (string)GetValue(PopupTextProperty);
            set => SetValue(PopupTextProperty, value);
        }

        public InfoPopupView()
        {
            InitializeComponent();
        }

        private CustomPopupPlacement[] OnCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // FindResource throws when no resource is keyed FlowDirection; a resource of any other
            // type counts as left-to-right.
            bool rightToLeft = this.FindResource("FlowDirection") is FlowDirection flowDirection && flowDirection == FlowDirection.RightToLeft;

            if (!rightToLeft)
            {
                return new[]
                {
                    new CustomPopupPlacement
                    {
                        // Example: a 20x20 target and a 200x60 popup give (20, -20), so the popup
                        // starts at the target's right edge and is centred on it.
                        Point = new Point(targetSize.Width, (targetSize.Height - popupSize.Height) / 2)
                    }
                };
            }

            return new[]
            {
                new CustomPopupPlacement
                {
                    // With the same sizes this gives (-220, -20), the mirror of the left-to-right
                    // case.
                    Point = new Point(-targetSize.Width - popupSize.Width, (targetSize.Height - popupSize.Height) / 2)
                }
            };
        }
    }
}
