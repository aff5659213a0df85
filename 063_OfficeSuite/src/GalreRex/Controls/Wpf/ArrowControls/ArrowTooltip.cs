/*
 * Provides a ToolTip that follows the same arrow-positioning contract as ArrowPopup, exposing its
 * size, offsets and placement through IArrowControl and running the shared opened step after it
 * opens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Controls.Wpf.ArrowControls
{
    public class ArrowTooltip : ToolTip, IArrowControl
    {
        public PlacementMode DefaultPlacement { get; set; } = PlacementMode.Left;

        static ArrowTooltip()
        {
            // Overriding the default style key makes WPF apply a style keyed on ArrowTooltip
            // instead of the plain ToolTip style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ArrowTooltip), new FrameworkPropertyMetadata(typeof(ArrowTooltip)));
        }
        /// <summary>
        /// The tooltip reports its own size, unlike ArrowPopup, which measures an inner element.
        /// </summary>
        public double ContentControlHeight => this.ActualHeight;

        public double ContentControlWidth => this.ActualWidth;

        public UIElement ContentControl => this;

        public double ArrowMargin { get; set; }

        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            this.OnOpened();
        }

        #region IArrowControl
        double IArrowControl.HorizontalOffset
        {
            get { return HorizontalOffset; }
            set { HorizontalOffset = value; }
        }

        double IArrowControl.VerticalOffset
        {
            get { return VerticalOffset; }
            set { VerticalOffset = value; }
        }

        PlacementMode IArrowControl.Placement
        {
            get { return Placement; }
            set { Placement = value; }
        }

        UIElement IArrowControl.PlacementTarget => PlacementTarget;

        #endregion
    }
}
