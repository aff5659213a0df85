/*
 * A user control that exposes a bindable list of feature keys and positions a popup beside a
 * target. The popup is mirrored to the other side when the app's FlowDirection resource is
 * right-to-left. OnCustomPopupPlacement matches WPF's CustomPopupPlacementCallback signature and
 * returns a single candidate point.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public partial class FeaturesPopupInfoView : UserControl
    {
        public static readonly DependencyProperty FeatureInfoKeysProperty =
            DependencyProperty.Register(
                nameof(FeatureInfoKeys),
                typeof(IEnumerable<string>),
                typeof(FeaturesPopupInfoView));
        
        public FeaturesPopupInfoView()
        {
            InitializeComponent();
        }

        public IEnumerable<string> FeatureInfoKeys
        {
            get { return (IEnumerable<string>)GetValue(FeatureInfoKeysProperty); }
            set { SetValue(FeatureInfoKeysProperty, value); }
        }
        
        /// <summary>
        /// Centres the popup vertically on the target. For example, a 20x20 target with a 200x100
        /// popup gives y = (20 - 100) / 2 = -40, with x = 20 normally or x = -(20 + 200) = -220 for
        /// right-to-left.
        /// </summary>
        private CustomPopupPlacement[] OnCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // FindResource throws when no resource with this key can be found. Any value other
            // than RightToLeft falls through to the default placement.
            if (FindResource("FlowDirection") is FlowDirection flowDirection && flowDirection == FlowDirection.RightToLeft)
            {
                var customPoint = new CustomPopupPlacement
                {
                    Point = new Point(-(targetSize.Width + popupSize.Width), (targetSize.Height - popupSize.Height) / 2)
                };

                return new[] { customPoint };
            }
            
            var point = new CustomPopupPlacement
            {
                Point = new Point(targetSize.Width, (targetSize.Height - popupSize.Height) / 2)
            };

            return new[] { point };
        }
    }
}
