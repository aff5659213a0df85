/*
 * Adds an attached CustomToolTipPlacement property for ToolTips. Setting it to Right installs a
 * placement callback that puts the popup beside its target. None or any other value leaves the
 * tooltip as it is, and switching away from Right does not remove an installed callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MiraLor.Behaviors
{
    public static class ToolTipPlacementsBehavior
    {
        public static readonly DependencyProperty CustomToolTipPlacementProperty =
            DependencyProperty.RegisterAttached("CustomToolTipPlacement", typeof(CustomToolTipPlacement), typeof(ToolTipPlacementsBehavior),
                new PropertyMetadata(CustomToolTipPlacement.None, OnCustomToolTipPlacementChanged));

        public static CustomToolTipPlacement GetCustomToolTipPlacement(DependencyObject obj)
        {
            return (CustomToolTipPlacement)obj.GetValue(CustomToolTipPlacementProperty);
        }

        public static void SetCustomToolTipPlacement(DependencyObject obj, CustomToolTipPlacement value)
        {
            obj.SetValue(CustomToolTipPlacementProperty, value);
        }

        private static void OnCustomToolTipPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToolTip toolTip && e.NewValue is CustomToolTipPlacement custom)
            {
                switch (custom)
                {
                    case CustomToolTipPlacement.Right:
                        toolTip.CustomPopupPlacementCallback = RightCustomPopupPlacement;
                        break;
                }
            }
        }

        /// <summary>
        /// Centres the popup vertically on the target and puts it beside the target, using the
        /// application resource "FlowDirection" to pick the side. For example, a 100×20 target and
        /// a 60×30 popup give y = (20 − 30) / 2 = −5. Left-to-right puts x at 100; right-to-left
        /// puts x at −(100 + 60) = −160. A resource that is not a FlowDirection counts as
        /// left-to-right.
        /// </summary>
        private static CustomPopupPlacement[] RightCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            if (Application.Current.FindResource("FlowDirection") is FlowDirection flowDirection && flowDirection == FlowDirection.RightToLeft)
            {
                return new[] { new CustomPopupPlacement { Point = new Point(-(targetSize.Width + popupSize.Width), (targetSize.Height - popupSize.Height) / 2) } };
            }
            else
            {
                return new[] { new CustomPopupPlacement { Point = new Point(targetSize.Width, (targetSize.Height - popupSize.Height) / 2) } };
            }
        }
    }
}
