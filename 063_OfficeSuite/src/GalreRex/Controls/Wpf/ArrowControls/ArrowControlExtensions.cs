/*
 * Positions a popup that implements IArrowControl around its placement target and shows one of
 * four named arrow paths pointing back at the target. OnOpened is the entry point. It resets
 * Placement to DefaultPlacement, hides every arrow and computes centred or ArrowMargin-based
 * offsets. It then measures where the target lands in the content's coordinates. If that position
 * differs from the requested offset, it switches to the perpendicular sides; the chosen helper
 * sets Placement and offsets, then slides the single visible arrow along the popup edge to line up
 * with the target.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace OfficeSuite.Controls.Wpf.ArrowControls
{
    internal static class ArrowControlExtensions
    {
        /// <summary>
        /// OnOpened calls this first, so after positioning only the arrow made visible by a
        /// Position*Arrow helper shows.
        /// </summary>
        private static void HideAllArrows(this IArrowControl arrowControl)
        {
            arrowControl.ContentControl.FindChild<Path>("LeftArrow").Visibility = Visibility.Hidden;
            arrowControl.ContentControl.FindChild<Path>("RightArrow").Visibility = Visibility.Hidden;
            arrowControl.ContentControl.FindChild<Path>("UpArrow").Visibility = Visibility.Hidden;
            arrowControl.ContentControl.FindChild<Path>("DownArrow").Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns the arrow's offset along the popup edge: the target's centre relative to the
        /// content, less 7, clamped to 15 through toolTipSize - 27. Example: toolTipSize 200,
        /// targetSize 40 and distance 30 give 30 + 20 - 7 = 43, inside 15 to 173, so 43; a distance
        /// of -50 gives -37, raised to 15. Math.Max is applied last, so the result never falls
        /// below 15 even when toolTipSize is under 42.
        /// </summary>
        private static double CalculateArrowMargin(double toolTipSize, double targetSize, double distanceFromTarget)
        {
            double ret = distanceFromTarget + (targetSize / 2) - 7;
            ret = Math.Max(15, Math.Min(ret, toolTipSize - 27));

            return ret;
        }

        private static void PositionHorizontalArrow(this IArrowControl arrowControl, FrameworkElement target, string arrowName, Point distanceFromTarget)
        {
            var arrow = arrowControl.ContentControl.FindChild<Path>(arrowName);
            // Only the chosen arrow is made visible; the others stay hidden.
            arrow.Visibility = Visibility.Visible;
            var margin = arrow.Margin;
            // Only the left margin changes, so the arrow slides along a top or bottom edge while
            // the other margin sides keep their template values.
            margin.Left = CalculateArrowMargin(arrowControl.ContentControlWidth, target.ActualWidth, distanceFromTarget.X);
            arrow.Margin = margin;
        }

        /// <summary>
        /// Mirrors PositionHorizontalArrow, but the top margin slides the arrow along a left or
        /// right edge.
        /// </summary>
        private static void PositionVerticalArrow(this IArrowControl arrowControl, FrameworkElement target, string arrowName, Point distanceFromTarget)
        {
            var arrow = arrowControl.ContentControl.FindChild<Path>(arrowName);
            arrow.Visibility = Visibility.Visible;
            var margin = arrow.Margin;
            margin.Top = CalculateArrowMargin(arrowControl.ContentControlHeight, target.ActualHeight, distanceFromTarget.Y);
            arrow.Margin = margin;
        }

        /// <summary>
        /// Puts the popup above the target when top is true, or below it otherwise, with the arrow
        /// on the facing edge.
        /// </summary>
        private static void PositionVertically(this IArrowControl arrowControl, FrameworkElement target, double desiredHorizontalSize, bool top)
        {
            var placement = top ? PlacementMode.Top : PlacementMode.Bottom;
            var arrow = top ? "DownArrow" : "UpArrow";

            arrowControl.Placement = placement;
            arrowControl.HorizontalOffset = desiredHorizontalSize;
            arrowControl.VerticalOffset = 0;

            // The target's top-left corner in the content's coordinates, measured after the new
            // offsets are assigned.
            Point distanceFromTarget = target.TranslatePoint(new Point(0, 0), arrowControl.ContentControl);

            // A positive floor of offset plus X means the content sits further left of the target
            // than the requested offset implies. The offset then drops to 0, and the distance is
            // measured again so the arrow margin follows the actual layout.
            if (Math.Floor(desiredHorizontalSize + distanceFromTarget.X) > 0)
            {
                arrowControl.HorizontalOffset = 0;
                distanceFromTarget = target.TranslatePoint(new Point(0, 0), arrowControl.ContentControl);
            }

            PositionHorizontalArrow(arrowControl, target, arrow, distanceFromTarget);
        }

        /// <summary>
        /// Side counterpart of PositionVertically: left true places the popup to the left of the
        /// target with RightArrow.
        /// </summary>
        private static void PositionHorizontally(this IArrowControl arrowControl, FrameworkElement target, double desiredVerticalSize, bool left)
        {
            var placement = left ? PlacementMode.Left : PlacementMode.Right;
            var arrow = left ? "RightArrow" : "LeftArrow";

            arrowControl.Placement = placement;
            arrowControl.VerticalOffset = desiredVerticalSize;
            arrowControl.HorizontalOffset = 0;

            Point distanceFromTarget = target.TranslatePoint(new Point(0, 0), arrowControl.ContentControl);

            // Same check as in PositionVertically, on the vertical axis; here the offset is
            // negated rather than zeroed before re-measuring.
            if (Math.Floor(desiredVerticalSize + distanceFromTarget.Y) > 0)
            {
                arrowControl.VerticalOffset = -desiredVerticalSize;
                distanceFromTarget = target.TranslatePoint(new Point(0, 0), arrowControl.ContentControl);
                var desiredHorizontalOffset = arrowControl.GetDesiredHorizontalOffset(target);
                // With Placement now Left or Right, GetDesiredHorizontalOffset returns the centred
                // value. If that plus X is at most half the content width, the arrow used becomes
                // LeftArrow.
                if (desiredHorizontalOffset + distanceFromTarget.X <= arrowControl.ContentControlWidth / 2)
                {
                    placement = PlacementMode.Right;
                    arrow = "LeftArrow";
                }
            }

            PositionVerticalArrow(arrowControl, target, arrow, distanceFromTarget);
        }

        private static double GetDesiredVerticalOffset(this IArrowControl arrowControl, FrameworkElement target)
        {
            // ArrowMargin overrides centring only for a side placement. Otherwise the content is
            // centred on the target: target height 20 and content height 100 give 10 - 50 = -40.
            if (arrowControl.ArrowMargin > 0 && IsHorizontalPlacement(arrowControl))
            {
                return -arrowControl.ArrowMargin;
            }

            return (target.ActualHeight / 2) - (arrowControl.ContentControlHeight / 2);
        }

        private static double GetDesiredHorizontalOffset(this IArrowControl arrowControl, FrameworkElement target)
        {
            // Same rule for top or bottom placement, centring on width instead.
            if (arrowControl.ArrowMargin > 0 && IsVerticalPlacement(arrowControl))
            {
                return -arrowControl.ArrowMargin;
            }

            return (target.ActualWidth / 2) - (arrowControl.ContentControlWidth / 2);
        }

        private static bool IsHorizontalPlacement(this IArrowControl arrowControl)
        {
            return arrowControl.Placement == PlacementMode.Left || arrowControl.Placement == PlacementMode.Right;
        }

        private static bool IsVerticalPlacement(this IArrowControl arrowControl)
        {
            return arrowControl.Placement == PlacementMode.Top || arrowControl.Placement == PlacementMode.Bottom;
        }

        public static void OnOpened(this IArrowControl arrowControl)
        {
            var target = (FrameworkElement)arrowControl.PlacementTarget;

            // Placement is reset before the offsets are computed because the Get*Offset helpers
            // read it, and the Position* helpers overwrite it on every opening.
            arrowControl.Placement = arrowControl.DefaultPlacement;
            arrowControl.HideAllArrows();

            var desiredVerticalOffset = arrowControl.GetDesiredVerticalOffset(target);
            var desiredHorizontalOffset = arrowControl.GetDesiredHorizontalOffset(target);

            if (arrowControl.IsHorizontalPlacement())
            {
                arrowControl.HorizontalOffset = 0;
                arrowControl.VerticalOffset = desiredVerticalOffset;

                var toolTipCoordinates = target.TranslatePoint(new Point(0, 0), arrowControl.ContentControl);
                // Zero when the measured target position matches the requested vertical offset;
                // any other value moves the popup above (positive) or below the target instead.
                var requiredHorizontalAdjustment = Math.Round(desiredVerticalOffset + toolTipCoordinates.Y);

                if (requiredHorizontalAdjustment != 0)
                {
                    arrowControl.PositionVertically(target, desiredHorizontalOffset, requiredHorizontalAdjustment > 0);
                }
                else
                {
                    // X >= 0 means the target's left edge is at or right of the content's origin,
                    // which selects placement on the left.
                    arrowControl.PositionHorizontally(target, desiredVerticalOffset, toolTipCoordinates.X >= 0);
                }
            }
            else if (arrowControl.IsVerticalPlacement())
            {
                arrowControl.VerticalOffset = 0;
                arrowControl.HorizontalOffset = desiredHorizontalOffset;

                var toolTipCoordinates = target.TranslatePoint(new Point(0, 0), arrowControl.ContentControl);
                // This uses Floor where the side branch uses Round; a nonzero value means the
                // requested horizontal offset was not matched.
                var requiredVerticalAdjustment = Math.Floor(desiredHorizontalOffset + toolTipCoordinates.X);

                if (requiredVerticalAdjustment != 0)
                {
                    // The popup goes left only when the mismatch is positive and at most half the
                    // content width; otherwise it goes right.
                    arrowControl.PositionHorizontally(target, desiredVerticalOffset, requiredVerticalAdjustment > 0 && requiredVerticalAdjustment <= arrowControl.ContentControlWidth / 2);
                }
                else
                {
                    // Y >= 0 selects placement on top, with DownArrow.
                    arrowControl.PositionVertically(target, desiredHorizontalOffset, toolTipCoordinates.Y >= 0);
                }
            }
        }
    }
}
