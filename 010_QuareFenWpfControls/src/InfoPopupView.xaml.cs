/*
 * Hosts a user control whose XAML binds to two string dependency properties, an image key and the
 * popup text, and places its popup through a custom placement callback. The callback puts the
 * popup level with its target and vertically centred on it, on the right of the target unless a
 * "FlowDirection" resource found from this control is RightToLeft.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for InfoPopupView.xaml
    /// </summary>
    public partial class InfoPopupView : UserControl
    {
        public static readonly DependencyProperty InfoImageKeyProperty = DependencyProperty.Register(
            "InfoImageKey",
            typeof(string),
            typeof(InfoPopupView));

        public static readonly DependencyProperty PopupTextProperty = DependencyProperty.Register(
            "PopupText",
            typeof(string),
            typeof(InfoPopupView));

        static InfoPopupView()
        {
            // Gives every instance the automation id "InfoPopupGroup" by default, which a locally
            // set id still overrides.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(InfoPopupView), new FrameworkPropertyMetadata("InfoPopupGroup"));
        }

        public InfoPopupView()
        {
            this.InitializeComponent();
        }

        public string InfoImageKey
        {
            get { return (string)GetValue(InfoImageKeyProperty); }
            set { SetValue(InfoImageKeyProperty, value); }
        }

        public string PopupText
        {
            get { return (string)GetValue(PopupTextProperty); }
            set { SetValue(PopupTextProperty, value); }
        }

        /// <summary>
        /// Points are offsets from the target's top-left corner. For a 20x20 target and a 100x40
        /// popup, the normal point is (20, -10) and the right-to-left point is (-120, -10). One
        /// placement is returned, so the popup has no alternative position.
        /// </summary>
        private CustomPopupPlacement[] OnCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // Any other resource value or type takes the left-to-right placement below.
            if (FindResource("FlowDirection") is FlowDirection flowDirection && flowDirection == FlowDirection.RightToLeft)
            {
                return new CustomPopupPlacement[]
                {
                    new CustomPopupPlacement()
                    {
                        Point = new Point(-(targetSize.Width + popupSize.Width), (targetSize.Height - popupSize.Height) / 2)
                    }
                };
            }

            return new CustomPopupPlacement[]
            {
                new CustomPopupPlacement()
                {
                    Point = new Point(targetSize.Width, (targetSize.Height - popupSize.Height) / 2)
                }
            };
        }
    }
}
