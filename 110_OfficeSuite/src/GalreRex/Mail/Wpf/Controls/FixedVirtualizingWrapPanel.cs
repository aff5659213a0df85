/*
 * Caps the height this Telerik virtualizing wrap panel reports from measuring at FixedMaxHeight.
 * Below the cap it adds one to the measured height and resets the vertical scroll offset to the
 * top.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Controls
{
    public class FixedVirtualizingWrapPanel : VirtualizingWrapPanel
    {
        // Increases message list height after before fixed (0d) vertical scroll displaying issue.
        public static readonly DependencyProperty FixedMaxHeightProperty = DependencyProperty.Register(
            "FixedMaxHeight",
            typeof(double),
            typeof(FixedVirtualizingWrapPanel));

        public double FixedMaxHeight
        {
            get { return (double)GetValue(FixedMaxHeightProperty); }
            set { SetValue(FixedMaxHeightProperty, value); }
        }

        /// <summary>
        /// With FixedMaxHeight at 400, a measured 600 becomes 400, while 300 becomes 301 and the
        /// offset goes to 0; a height of 0 or infinity passes unchanged. FixedMaxHeight is 0 until
        /// set, so until then any positive height is cut to 0.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size measureSize = base.MeasureOverride(availableSize);

            if (measureSize.Height > FixedMaxHeight)
            {
                measureSize.Height = FixedMaxHeight;
            }
            else if (measureSize.Height > 0 && measureSize.Height < double.PositiveInfinity)
            {
                measureSize.Height += 1;
                base.SetVerticalOffset(0);
            }
            
            return measureSize;
        }
    }
}
