/*
 * Lays out sections side by side or stacked, with a draggable Thumb inserted between each pair of
 * adjacent sections. OnInitialized creates the thumbs as extra children. A drag stores the ceiling
 * of its change on that thumb's ThumbData and invalidates measure. The next MeasureOverride
 * applies pending deltas to the two neighbouring LayoutPartDefinition lengths, grows or shrinks
 * parts so that parts plus thumbs fill the available length, and then measures the children.
 * ArrangeOverride walks the definitions in order, placing each section and the thumb after it
 * along a running offset. When UseLayoutRounding is on, lengths are snapped to device pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuareFen;
using OfficeSuite.Framework.Wpf.Enums;
using OfficeSuite.Framework.Wpf.Models;

namespace GalreRex.Framework.Wpf.Controls
{
    public class SectionsLayoutPanel : Panel
    {
        /// <summary>
        /// Tolerance for treating lengths and drag deltas as equal. It is protected so derived
        /// panels can compare deltas against it.
        /// </summary>
        protected const double Epsilon = 0.001;
        /// <summary>
        /// Thickness of every thumb along the layout axis. It is also counted per thumb in
        /// CalculateTotalLength.
        /// </summary>
        private const double ThumbLength = 4;

        /// <summary>
        /// Ties a child to a definition by index. The default of -1 marks non-section children; the
        /// generated thumbs keep it, so they are measured with the full available size.
        /// </summary>
        private static readonly DependencyProperty LayoutPartIndexProperty =
            DependencyProperty.RegisterAttached(
                "LayoutPartIndex",
                typeof(int),
                typeof(SectionsLayoutPanel),
                new PropertyMetadata(-1)
            );

        private static readonly DependencyProperty LayoutPartsDefinitionsProperty =
            DependencyProperty.Register(
                nameof(LayoutPartsDefinitions),
                typeof(List<LayoutPartDefinition>),
                typeof(SectionsLayoutPanel)
            );

        private static readonly DependencyProperty LayoutOrientationProperty =
            DependencyProperty.Register(
                nameof(LayoutOrientation),
                typeof(LayoutOrientationType),
                typeof(SectionsLayoutPanel)
            );

        private static readonly DependencyProperty ThumbStyleProperty =
            DependencyProperty.Register(
                nameof(ThumbStyle),
                typeof(Style),
                typeof(SectionsLayoutPanel)
            );

        /// <summary>
        /// One entry per gap between sections: entry i is the thumb between part i and part i + 1.
        /// It is filled in OnInitialized.
        /// </summary>
        private ThumbData[] thumbsData;
        /// <summary>
        /// Set by the drag handler so the next measure pass applies pending deltas, then cleared
        /// there.
        /// </summary>
        private bool isThumbChanged;
        private DpiInfo dpiInfo;
        /// <summary>
        /// Device scale on the layout axis, refreshed each measure and used by RoundLayoutValue.
        /// </summary>
        private double dpiScale;

        public SectionsLayoutPanel()
        {
            isThumbChanged = false;
            // Gives each instance its own list, since the property is registered without a default
            // value.
            LayoutPartsDefinitions = new List<LayoutPartDefinition>();
        }

        public List<LayoutPartDefinition> LayoutPartsDefinitions
        {
            get => (List<LayoutPartDefinition>)GetValue(LayoutPartsDefinitionsProperty);
            set => SetValue(LayoutPartsDefinitionsProperty, value);
        }

        public LayoutOrientationType LayoutOrientation
        {
            get => (LayoutOrientationType)GetValue(LayoutOrientationProperty);
            set => SetValue(LayoutOrientationProperty, value);
        }

        public Style ThumbStyle
        {
            get => (Style)GetValue(ThumbStyleProperty);
            set => SetValue(ThumbStyleProperty, value);
        }

        protected ThumbData[] ThumbsData
        {
            get => thumbsData;
            private set => thumbsData = value;
        }

        public static void SetLayoutPartIndex(UIElement element, int value)
        {
            element.SetValue(LayoutPartIndexProperty, value);
        }

        public static int GetLayoutPartIndex(UIElement element)
        {
            return (int)element.GetValue(LayoutPartIndexProperty);
        }

        /// <summary>
        /// Changes the layout parts length to new lengths
        /// </summary>
        public void SetLayoutLengths(double[] newLengths)
        {
            // A single negative entry rejects the whole array and changes nothing. Entries are
            // read by definition index, so the array needs at least one per definition; extra
            // entries are ignored.
            if (newLengths.Any(x => x < 0))
                return;

            for (var i = 0; i < LayoutPartsDefinitions.Count; i++)
            {
                LayoutPartsDefinitions[i].Length = newLengths.ElementAt(i);
            }

            // The next measure still runs AdjustLayoutPartLengthsToFit, so the new lengths may be
            // stretched or shrunk to fill the panel.
            InvalidateMeasure();
        }

        /// <summary>
        /// Modifies length of previous and next layout parts based on thumb drag change
        /// </summary>
        public void AdjustThumbNeighborLayoutParts(double thumbDragDeltaChange,
            LayoutPartDefinition previousPart, LayoutPartDefinition nextPart = null)
        {
            // With a next part, clamping moves the excess to the other side so the pair's sum
            // stays constant. Example: previous 100 (min 50), next 80 (min 40), delta -60 gives 40
            // and 140; 40 is below 50, so next becomes 140 - 10 = 130 and previous becomes 50,
            // still summing to 180.
            var newLength = previousPart.Length + thumbDragDeltaChange;

            // Without a next part, only the previous part changes and the total length shifts by
            // the delta.
            if (nextPart != null)
            {
                var newRightSideLength = nextPart.Length - thumbDragDeltaChange;

                if (newLength < previousPart.MinLength)
                {
                    newRightSideLength -= previousPart.MinLength - newLength;
                    newLength = previousPart.MinLength;
                }
                else if (newRightSideLength < nextPart.MinLength)
                {
                    newLength -= nextPart.MinLength - newRightSideLength;
                    newRightSideLength = nextPart.MinLength;
                }

                // Snaps changes smaller than Epsilon back to the exact old length, so tiny drags
                // do not accumulate floating-point drift.
                newLength = Math.Abs(newLength - previousPart.Length) < Epsilon
                    ? previousPart.Length
                    : newLength;

                newRightSideLength = Math.Abs(newRightSideLength - nextPart.Length) < Epsilon
                    ? nextPart.Length
                    : newRightSideLength;

                nextPart.Length = UseLayoutRounding
                    ? RoundLayoutValue(newRightSideLength)
                    : newRightSideLength;
            }

            previousPart.Length = UseLayoutRounding
                ? RoundLayoutValue(newLength)
                : newLength;
        }
        
        protected override void OnInitialized(EventArgs e)
        {
            // Thumbs are built once from the definitions, orientation and ThumbStyle set at this
            // point; later changes do not rebuild them. Because the thumbs are already in
            // Children, the check requires one content child per definition. For example, 3
            // definitions add 2 thumbs, so at least 5 children are needed.
            thumbsData = CreateThumbs();
            if (Children.Count < LayoutPartsDefinitions.Count + thumbsData.Length)
            {
                throw new ArgumentException("Missing layout section");
            }

            base.OnInitialized(e);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Re-read on every measure so that rounding follows the window's current device
            // transform.
            dpiInfo = GetDpi();
            dpiScale = GetDpiScale();

            var layoutDesiredLength = 0d;
            var maxLength = 0d;

            // Drag deltas are applied before the fit step, so fitting works on the dragged
            // lengths.
            if (isThumbChanged)
            {
                ApplyThumbsChanges();
                isThumbChanged = false;
            }

            // Uses the width for horizontal layouts and the height for vertical ones.
            AdjustLayoutPartLengthsToFit(GetLength(availableSize));

            foreach (UIElement child in InternalChildren)
            {
                // Children with an index are constrained to their part's length on the layout
                // axis; thumbs and other untagged children get the full available size.
                var index = GetLayoutPartIndex(child);
                if (LayoutOrientation == LayoutOrientationType.Horizontal)
                {
                    if (index >= 0)
                    {
                        var constraintSize = new Size(LayoutPartsDefinitions[index].Length, availableSize.Height);
                        child.Measure(constraintSize);
                    }
                    else
                    {
                        child.Measure(availableSize);
                    }

                    // Horizontal: widths are summed and the tallest height is kept. Vertical does
                    // the reverse, still storing width in layoutDesiredLength and height in
                    // maxLength.
                    layoutDesiredLength += child.DesiredSize.Width;
                    if (child.DesiredSize.Height > maxLength)
                        maxLength = child.DesiredSize.Height;
                }
                else if (LayoutOrientation == LayoutOrientationType.Vertical)
                {
                    if (index >= 0)
                    {
                        child.Measure(new Size(
                            availableSize.Width,
                            LayoutPartsDefinitions[index].Length
                        ));
                    }
                    else
                    {
                        child.Measure(availableSize);
                    }

                    maxLength += child.DesiredSize.Height;
                    if (child.DesiredSize.Width > layoutDesiredLength)
                        layoutDesiredLength = child.DesiredSize.Width;
                }
            }

            // A finite available dimension is claimed entirely; the measured content size is used
            // only where space is unbounded.
            var size = new Size
            {
                Width = double.IsPositiveInfinity(availableSize.Width)
                    ? layoutDesiredLength
                    : availableSize.Width,
                Height = double.IsPositiveInfinity(availableSize.Height)
                    ? maxLength
                    : availableSize.Height,
            };

            if (UseLayoutRounding)
                return RoundLayoutSize(size);

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Running offset along the layout axis where the next section or thumb starts.
            var pointer = 0d;
            for (var i = 0; i < LayoutPartsDefinitions.Count; ++i)
            {
                var layoutPart = LayoutPartsDefinitions[i];
                // Takes the first child tagged with index i.
                var child = FindUIElement(i);
                if (LayoutOrientation == LayoutOrientationType.Horizontal)
                {
                    child.Arrange(new Rect(pointer, 0, layoutPart.Length, finalSize.Height));
                    pointer += layoutPart.Length;
                }
                else if (LayoutOrientation == LayoutOrientationType.Vertical)
                {
                    child.Arrange(new Rect(0, pointer, finalSize.Width, layoutPart.Length));
                    pointer += layoutPart.Length;
                }

                // Thumb i follows part i, and the last part has none.
                var adjacentRightThumb = FindAdjacentRightThumb(i);
                if (adjacentRightThumb == null) continue;

                if (LayoutOrientation == LayoutOrientationType.Horizontal)
                {
                    adjacentRightThumb.Arrange(new Rect(
                        pointer,
                        0,
                        adjacentRightThumb.Width,
                        finalSize.Height
                    ));
                    // Moving the offset past the thumb makes the next section start after it.
                    pointer += adjacentRightThumb.ActualWidth;
                }
                else if (LayoutOrientation == LayoutOrientationType.Vertical)
                {
                    adjacentRightThumb.Arrange(new Rect(
                        0,
                        pointer,
                        finalSize.Width,
                        adjacentRightThumb.Height
                    ));
                    pointer += adjacentRightThumb.ActualHeight;
                }
            }

            return finalSize;
        }

        /// <summary>
        /// The base version resizes the two parts around each dragged thumb, using definitions i
        /// and i + 1 for thumb i. Resetting the delta ensures each drag step is applied once.
        /// </summary>
        protected virtual void ApplyThumbsChanges()
        {
            foreach (var thumbData in thumbsData)
            {
                if (thumbData.DragDeltaChange == 0d) continue;

                var previousPart = FindPreviousLayoutPart(thumbData.Element);
                var nextPart = FindNextLayoutPart(thumbData.Element);
                AdjustThumbNeighborLayoutParts(thumbData.DragDeltaChange, previousPart, nextPart);
                thumbData.DragDeltaChange = 0d;
            }
        }

        private LayoutPartDefinition FindNextLayoutPart(Thumb thumb)
        {
            // A thumb at index i sits before part i + 1.
            var index = FindThumbIndex(thumb);
            if (index < 0)
                throw new InvalidOperationException("Element index is invalid");

            return LayoutPartsDefinitions[index + 1];
        }

        private LayoutPartDefinition FindPreviousLayoutPart(Thumb thumb)
        {
            // A thumb at index i sits after part i.
            var index = FindThumbIndex(thumb);
            if (index < 0)
                throw new InvalidOperationException("Element index is invalid");

            return LayoutPartsDefinitions[index];
        }

        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The sender is matched to its ThumbData by reference.
            var thumbPair = thumbsData.FirstOrDefault(x => x.Element.Equals(sender));
            if (thumbPair == null)
                throw new InvalidOperationException("Thumb not found");

            if (LayoutOrientation == LayoutOrientationType.Horizontal)
            {
                // Ceiling rounds upward, so 2.4 becomes 3 and -2.4 becomes -2. Each event
                // overwrites any delta not yet applied rather than adding to it.
                thumbPair.DragDeltaChange = Math.Ceiling(e.HorizontalChange);
            }
            else if (LayoutOrientation == LayoutOrientationType.Vertical)
            {
                thumbPair.DragDeltaChange = Math.Ceiling(e.VerticalChange);
            }

            isThumbChanged = true;
            // The delta is applied in the next MeasureOverride, not here.
            InvalidateMeasure();
        }

        /// <summary>
        /// Get dpi scale based on layout orientation
        /// </summary>
        private double GetDpiScale()
        {
            // These are device-transform factors (for example 1.5 at 150% scaling), not dots per
            // inch.
            return LayoutOrientation == LayoutOrientationType.Horizontal
                ? dpiInfo.DpiX
                : dpiInfo.DpiY;
        }

        private ThumbData[] CreateThumbs()
        {
            // N definitions give N - 1 thumbs, and none for zero or one definition.
            var thumbCount = Math.Max(0, LayoutPartsDefinitions.Count - 1);
            var thumbPairs = new ThumbData[thumbCount];

            for (var i = 0; i < thumbCount; i++)
            {
                var thumb = new Thumb
                {
                    Style = ThumbStyle,
                };

                if (LayoutOrientation == LayoutOrientationType.Horizontal)
                {
                    thumb.Width = ThumbLength;
                    thumb.Cursor = Cursors.SizeWE;
                }
                else if (LayoutOrientation == LayoutOrientationType.Vertical)
                {
                    thumb.Height = ThumbLength;
                    thumb.Cursor = Cursors.SizeNS;
                }

                thumb.DragDelta += OnThumbDragDelta;
                // Added as ordinary children, so each thumb takes part in measure and arrange with
                // index -1.
                Children.Add(thumb);

                // The stored Length lets CalculateTotalLength reserve space for the thumb.
                thumbPairs[i] = new ThumbData
                {
                    Element = thumb,
                    Length = ThumbLength,
                    DragDeltaChange = 0
                };
            }

            return thumbPairs;
        }

        /// <summary>
        /// Linear search by reference that returns -1 for a thumb not owned by this panel.
        /// </summary>
        private int FindThumbIndex(Thumb thumb)
        {
            for (var i = 0; i < thumbsData.Length; i++)
            {
                if (Equals(thumbsData[i].Element, thumb))
                {
                    return i;
                }
            }

            return -1;
        }

        private Thumb FindAdjacentRightThumb(int layoutPartIndex)
        {
            // Null for the last part, or any index past the thumbs.
            if (thumbsData.Length <= layoutPartIndex)
                return null;

            return thumbsData[layoutPartIndex].Element;
        }

        private UIElement FindUIElement(int layoutPartIndex)
        {
            return InternalChildren
                .OfType<UIElement>()
                .FirstOrDefault(x => GetLayoutPartIndex(x) == layoutPartIndex);
        }

        private void AdjustLayoutPartLengthsToFit(double containerLength)
        {
            // Unbounded space leaves the lengths as they are.
            if (double.IsPositiveInfinity(containerLength))
                return;

            var totalPartsLength = CalculateTotalLength();
            if (Math.Abs(totalPartsLength - containerLength) <= Epsilon) return;

            if (totalPartsLength < containerLength)
            {
                // All the extra space goes to the single part with the highest ExpandPriority.
                // Because the sort is stable, ties go to the first part in the list.
                var expandablePart = LayoutPartsDefinitions
                    .OrderByDescending(c => c.ExpandPriority)
                    .FirstOrDefault();

                SetLayoutPartNewLength(expandablePart, containerLength, totalPartsLength);
            }
            else
            {
                // Parts shrink in descending ShrinkPriority, each asked to absorb the whole
                // overflow but clamped at MinLength. Example: container 300, parts 200 (min 150)
                // and 150 (min 100), one thumb 4, total 354. The first part drops to 150, leaving
                // total 304. The second drops 4 to 146, reaching 300, and the loop stops.
                foreach (var shrinkalePart in LayoutPartsDefinitions
                             .OrderByDescending(c => c.ShrinkPriority)
                             .ToArray())
                {
                    var oldLength = shrinkalePart.Length;
                    SetLayoutPartNewLength(shrinkalePart, containerLength, totalPartsLength);
                    // The running total tracks what each step actually removed, since clamping can
                    // leave part of the overflow.
                    totalPartsLength += shrinkalePart.Length - oldLength;
                    var overSizeLength = totalPartsLength - containerLength;
                    if (overSizeLength < Epsilon)
                        break;
                }
            }
        }

        private void SetLayoutPartNewLength(LayoutPartDefinition layoutPart,
            double containerLength, double totalPartsLength)
        {
            // Negative when shrinking, so the same method serves both directions.
            var remainingWidth = containerLength - totalPartsLength;
            var desireLength = layoutPart.Length + remainingWidth;
            // The requested length is clamped up to MinLength before rounding.
            var validLength = Math.Max(layoutPart.MinLength, desireLength);
            var length = UseLayoutRounding ? RoundLayoutValue(validLength) : validLength;
            layoutPart.Length = length;
        }

        private double CalculateTotalLength()
        {
            var total = 0d;
            foreach (var layoutPart in LayoutPartsDefinitions)
            {
                total += layoutPart.Length;
            }

            foreach (var thumbData in thumbsData)
            {
                total += thumbData.Length;
            }

            return total;
        }

        private double GetLength(Size size)
        {
            return LayoutOrientation == LayoutOrientationType.Vertical ? size.Height : size.Width;
        }

        private double RoundLayoutValue(double value)
        {
            double newValue;

            // Rounds to whole device pixels. At scale 1.25, 10.3 becomes 12.875, then 13, then
            // 10.4. Non-finite results fall back to the unrounded value.
            if (!DoubleUtil.AreClose(dpiScale, 1d))
            {
                newValue = Math.Round(value * dpiScale) / dpiScale;
                if (DoubleUtil.IsNaN(newValue) ||
                    double.IsInfinity(newValue) ||
                    DoubleUtil.AreClose(newValue, double.MaxValue))
                {
                    newValue = value;
                }
            }
            else
            {
                // At scale 1 this is plain Math.Round, which rounds midpoints to even, so 2.5
                // gives 2.
                newValue = Math.Round(value);
            }

            return newValue;
        }

        private Size RoundLayoutSize(Size size)
        {
            return new Size(RoundLayoutValue(size.Width), RoundLayoutValue(size.Height));
        }

        private Rect RoundLayoutRect(Rect rect, double dpiScaleX, double dpiScaleY)
        {
            return new Rect(
                RoundLayoutValue(rect.X),
                RoundLayoutValue(rect.Y),
                RoundLayoutValue(rect.Width),
                RoundLayoutValue(rect.Height)
            );
        }

        private DpiInfo GetDpi()
        {
            // With no hosting window yet, a scale of 1 is assumed.
            var window = Window.GetWindow(this);
            if (window != null)
            {
                // M11 and M22 of the device transform are the horizontal and vertical scale
                // factors.
                var matrix = PresentationSource.FromVisual(window).CompositionTarget.TransformToDevice;
                return new DpiInfo
                {
                    DpiX = matrix.M11,
                    DpiY = matrix.M22
                };
            }

            return new DpiInfo
            {
                DpiX = 1,
                DpiY = 1
            };
        }
    }
}
