/*
 * Docks children to the left, top, right or bottom in child order, and can let the last visible
 * child fill what is left. Measure gives each child the space left over by earlier children.
 * Widths of side-docked children and heights of top or bottom children are summed, then clamped to
 * Min/Max. Arrange walks the same order and shrinks a remaining rectangle: left and top children
 * grow from the origin, while right and bottom ones take space from the far edges. Changing
 * LastChildFill re-arranges the panel, and changing a child's Dock re-measures that child's visual
 * parent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls
{
    [DefaultProperty("LastChildFill")]
    public class MSDockPanel : System.Windows.Controls.Panel
    {
        /// <summary>
        /// Defaults to Left. Measure treats every value except Top and Bottom as horizontal, and
        /// arrange places unlisted values as Left.
        /// </summary>
        public static readonly DependencyProperty DockProperty =
            DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(MSDockPanel), new PropertyMetadata(Dock.Left, OnDockPropertyChanged));

        public static readonly DependencyProperty LastChildFillProperty =
            DependencyProperty.Register(nameof(LastChildFill), typeof(bool), typeof(MSDockPanel), new PropertyMetadata(true, OnLastChildFillChanged));

        public MSDockPanel()
        {
        }

        public bool LastChildFill
        {
            get { return (bool)GetValue(LastChildFillProperty); }
            set { SetValue(LastChildFillProperty, value); }
        }

        public static Dock GetDock(DependencyObject obj)
        {
            return (Dock)obj.GetValue(DockProperty);
        }

        public static void SetDock(DependencyObject obj, Dock value)
        {
            obj.SetValue(DockProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var children = this.InternalChildren.Count;

            var currentSize = availableSize;
            double accumulatedHeight = 0;
            double accumulatedWidth = 0;

            double desiredHeight = 0;
            double desiredWidth = 0;

            for (var i = 0; i < children; i++)
            {
                var element = this.InternalChildren[i];

                // Each child is measured against the space earlier children left, so child order
                // changes the sizes they get.
                element.Measure(currentSize);

                var childDesiredSize = element.DesiredSize;
                var dock = GetDock(element);
                // Side-docked children use up width, and each one lifts desiredHeight to its own
                // height plus what is already stacked vertically. Top 100x20 then Left 30x50 gives
                // height max(20, 20+50)=70 and width max(30, 0+100)=100.
                if (dock is not (Dock.Top or Dock.Bottom))
                {
                    // Math.Max keeps the remaining space at zero once children ask for more than
                    // is available.
                    currentSize.Width = Math.Max(0, currentSize.Width - childDesiredSize.Width);
                    accumulatedWidth += childDesiredSize.Width;
                    desiredHeight = Math.Max(desiredHeight, accumulatedHeight + childDesiredSize.Height);
                }
                else
                {
                    currentSize.Height = Math.Max(0, currentSize.Height - childDesiredSize.Height);
                    accumulatedHeight += childDesiredSize.Height;
                    desiredWidth = Math.Max(desiredWidth, accumulatedWidth + childDesiredSize.Width);
                }
            }

            // The loop did nothing in this case, so sizing is left to the base Panel.
            if (children == 0)
            {
                return base.MeasureOverride(availableSize);
            }

            accumulatedHeight = Math.Max(accumulatedHeight, desiredHeight);
            // Clamp applies the maximum first and then the minimum, so MinHeight wins when it
            // exceeds MaxHeight.
            accumulatedHeight = MathUtilities.Clamp(accumulatedHeight, this.MinHeight, this.MaxHeight);
            accumulatedWidth = Math.Max(accumulatedWidth, desiredWidth);
            accumulatedWidth = MathUtilities.Clamp(accumulatedWidth, this.MinWidth, this.MaxWidth);
            return new Size(accumulatedWidth, accumulatedHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            int children = this.InternalChildren.Count;
            // Collapsed children at the end are skipped, so the fill goes to the last child that
            // is shown.
            UIElement lastChild =
                (from e in this.InternalChildren.OfType<UIElement>()
                 where e.Visibility != Visibility.Collapsed
                 select e).LastOrDefault();

            // When every child is collapsed and LastChildFill is on, the final child still takes
            // the fill branch.
            var lastIndex = children - 1;
            if (this.LastChildFill && lastChild != null)
            {
                lastIndex = this.InternalChildren.IndexOf(lastChild);
            }

            // offset and topOffset mark the left and top edges already used, totalWidth and
            // totalHeight mark the right and bottom edges still free, and currentSize is the
            // remaining free space.
            var currentSize = finalSize;
            double offset = 0;
            double topOffset = 0;
            var totalHeight = currentSize.Height;
            var totalWidth = currentSize.Width;

            double finalX;
            double finalY;
            double finalWidth;
            double finalHeight;

            for (var i = 0; i < children; i++)
            {
                var element = this.InternalChildren[i];
                var childDesiredSize = element.DesiredSize;

                // The filling child takes the whole remaining rectangle whatever its Dock.
                // Collapsed children after it are still arranged by their Dock.
                if (i == lastIndex && this.LastChildFill)
                {
                    finalX = offset;
                    finalY = topOffset;
                    finalWidth = currentSize.Width;
                    finalHeight = currentSize.Height;
                }
                else
                {
                    switch (GetDock(element))
                    {
                        case Dock.Left:
                        default:
                            {
                                finalX = offset;
                                finalY = topOffset;
                                finalWidth = childDesiredSize.Width;
                                finalHeight = currentSize.Height;
                                offset += finalWidth;
                                currentSize.Width = Math.Max(0, currentSize.Width - finalWidth);
                                break;
                            }

                        case Dock.Top:
                            {
                                finalX = offset;
                                finalY = topOffset;
                                finalWidth = currentSize.Width;
                                finalHeight = childDesiredSize.Height;
                                topOffset += finalHeight;
                                currentSize.Height = Math.Max(0, currentSize.Height - finalHeight);
                                break;
                            }

                        case Dock.Right:
                            {
                                // Right children are placed against the free right edge. In a
                                // 200-wide panel, Left 50 then Right 30 places the right child at
                                // x=170 and leaves a fill child at x=50 with width 120.
                                finalX = Math.Max(0, totalWidth - childDesiredSize.Width);
                                finalY = topOffset;
                                finalWidth = childDesiredSize.Width;
                                finalHeight = currentSize.Height;
                                totalWidth = Math.Max(0, totalWidth - finalWidth);
                                currentSize.Width = Math.Max(0, currentSize.Width - finalWidth);
                                break;
                            }

                        case Dock.Bottom:
                            {
                                finalX = offset;
                                // Bottom children mirror Right on the vertical axis, taking height
                                // from the free bottom edge.
                                finalY = Math.Max(0, totalHeight - childDesiredSize.Height);
                                finalWidth = currentSize.Width;
                                finalHeight = childDesiredSize.Height;
                                totalHeight = Math.Max(0, totalHeight - finalHeight);
                                currentSize.Height = Math.Max(0, currentSize.Height - finalHeight);
                                break;
                            }
                    }
                }

                var finalRect = new Rect(finalX, finalY, finalWidth, finalHeight);
                element.Arrange(finalRect);
            }

            // Any panel with children claims the full final size, whatever its children used.
            if (children == 0)
            {
                return base.ArrangeOverride(finalSize);
            }

            return finalSize;
        }

        /// <summary>
        /// LastChildFill is only read during arrange, so a new measure is not needed.
        /// </summary>
        private static void OnLastChildFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MSDockPanel panel)
            {
                panel.InvalidateArrange();
            }
        }

        /// <summary>
        /// Dock is set on the child, so it is the parent panel that must re-measure. A child with
        /// no visual parent yet triggers nothing, and it is laid out when it is added.
        /// </summary>
        private static void OnDockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (VisualTreeHelper.GetParent(d) is UIElement parent)
            {
                parent.InvalidateMeasure();
            }
        }

        private static class MathUtilities
        {
            static MathUtilities()
            {
                // This distance is the limit AreClose uses.
                PointDifferenceThreshold = 5;
            }

            internal static double PointDifferenceThreshold { get; set; }

            public static int Clamp(int value, int min, int max)
            {
                // The maximum is applied before the minimum, so Clamp(10, 8, 5) gives 8.
                var result = value > max ? max : value;
                return result < min ? min : result;
            }

            public static double Clamp(double value, double min, double max)
            {
                var result = value > max ? max : value;
                return result < min ? min : result;
            }

            public static double Clamp(double value, double minimum, double maximum, int precision)
            {
                // Math.Round is applied after clamping and, without a MidpointRounding argument,
                // rounds midpoints to even.
                return Math.Round(MathUtilities.Clamp(value, minimum, maximum), precision);
            }

            ///<summary>Method that checks that a value is in a range</summary>
            ///<returns>True if value parameter is bigger or equal than min parameter and lower or equal than max parameter. </returns>
            public static bool IsInRange(int value, int min, int max)
            {
                // Both bounds are inclusive.
                if (value < min || value > max)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Returns the distance and an angle in degrees. The angle grows toward larger Y, and a
            /// point equal to centerPoint gives distance 0 and angle NaN from 0/0.
            /// </summary>
            internal static Tuple<double, double> ToPolarCoordinates(Point point, Point centerPoint, bool reverse = false)
            {
                var xDiference = point.X - centerPoint.X;
                var yDifference = Math.Abs(point.Y - centerPoint.Y);

                var distance = Math.Sqrt((xDiference * xDiference) + (yDifference * yDifference));
                // Math.Asin on the absolute Y difference gives 0 to 90 degrees. The checks below
                // move this angle into the point's quadrant: with center (0,0), point (10,10)
                // gives 45, point (10,-10) gives 315, and point (-10,0) gives 180.
                var angle = Math.Asin(yDifference / distance) * 180 / Math.PI;

                // 4th quadrant
                if (centerPoint.X < point.X && centerPoint.Y > point.Y)
                {
                    angle = 360 - angle;
                }

                // 3th quadrant
                else if (centerPoint.X >= point.X && centerPoint.Y > point.Y)
                {
                    angle = 180 + angle;
                }

                // 2th quadrant
                else if (centerPoint.X >= point.X && centerPoint.Y <= point.Y)
                {
                    angle = 180 - angle;
                }

                // 1th quadrant, angle = angle in all other cases

                if (reverse)
                {
                    // reverse flips the direction of the angle, turning 0 into 360.
                    angle = 360 - angle;
                }

                return new Tuple<double, double>(distance, angle);
            }

            internal static Point ToCartesianCoordinates(double radius, double angleDeg)
            {
                // The result is relative to the origin, so adding it to the center undoes
                // ToPolarCoordinates. Radius 14.14 at 315 degrees gives about (10, -10).
                var resultXCoordinate = radius * Math.Cos(angleDeg / 180 * Math.PI);
                var resultYCoordinate = radius * Math.Sin(angleDeg / 180 * Math.PI);

                return new Point(resultXCoordinate, resultYCoordinate);
            }

            internal static bool AreClose(Point point1, Point point2)
            {
                var point = new Vector(point1.X - point2.X, point1.Y - point2.Y);

                // The comparison is strict, so points exactly PointDifferenceThreshold apart are
                // not close.
                return Math.Sqrt((point.X * point.X) + (point.Y * point.Y)) < MathUtilities.PointDifferenceThreshold;
            }

            internal static bool AreAllPositive(params int[] values)
            {
                // Zero passes the check, and an empty array returns true.
                foreach (int value in values)
                {
                    if (value < 0)
                    {
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
