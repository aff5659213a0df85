/*
 * Lays out panel children side by side from a set of LayoutPartDefinition objects. The children
 * are the AccountItems, LeftThumb, MailListView, RightThumb and MailViewer parts, plus a Banderol
 * part placed above the right-hand parts. Children and definitions are matched by the attached
 * part type: the definitions hold the sizes, and the children are found by their tag. Dragging a
 * thumb only stores the horizontal change on that thumb and invalidates measure. The next
 * MeasureOverride applies the change, fits widths and heights to the available size and measures
 * each child, and ArrangeOverride then places the children using the stored sizes.
 */
using GalreRex.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    /// <summary>
    /// Requires one definition per part type and both thumbs among the owner's children. The
    /// AccountItems, MailListView, MailViewer, RightThumb and Banderol definitions are read by key
    /// and throw KeyNotFoundException if absent.
    /// </summary>
    public class HorizontalLayout : LayoutBase
    {
        #region Dependency Properties

        /// <summary>
        /// Tags both panel children and definitions with the part they belong to. The default None
        /// marks a child that ArrangeOverride collapses to an empty rectangle.
        /// </summary>
        public static readonly DependencyProperty HorizontalLayoutPartTypeProperty = DependencyProperty.RegisterAttached(
            "HorizontalLayoutPartType", typeof(HorizontalLayoutPartType), typeof(HorizontalLayout),
            new PropertyMetadata(HorizontalLayoutPartType.None));

        public static void SetHorizontalLayoutPartType(DependencyObject element, HorizontalLayoutPartType value)
        {
            element.SetValue(HorizontalLayoutPartTypeProperty, value);
        }

        public static HorizontalLayoutPartType GetHorizontalLayoutPartType(DependencyObject element)
        {
            return (HorizontalLayoutPartType)element.GetValue(HorizontalLayoutPartTypeProperty);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Keyed by part type, so each type can appear at most once. Measure and arrange walk its
        /// Values, and ArrangeOverride's placement depends on the order in which they are yielded.
        /// </summary>
        protected Dictionary<HorizontalLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap = new Dictionary<HorizontalLayoutPartType, LayoutPartDefinition>();

        #endregion

        #region Constructor

        public HorizontalLayout(MainLayoutPanel panel, IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
        {
            // Dictionary.Add throws ArgumentException when two definitions carry the same part
            // type, including two left at None.
            foreach (var layoutPartDefinition in layoutPartDefinitions)
                LayoutPartDefinitionsMap.Add(GetHorizontalLayoutPartType(layoutPartDefinition), layoutPartDefinition);

            Owner = panel;

            // First throws InvalidOperationException if no Thumb child is tagged RightThumb (or
            // LeftThumb, below), so the owner's children must already be present when this
            // constructor runs.
            var rightResizeThumb = (from thumb in Owner.Children.OfType<Thumb>()
                                    where GetHorizontalLayoutPartType(thumb) == HorizontalLayoutPartType.RightThumb
                                    select thumb).First();

            var leftResizeThumb = (from thumb in Owner.Children.OfType<Thumb>()
                                   where GetHorizontalLayoutPartType(thumb) == HorizontalLayoutPartType.LeftThumb
                                   select thumb).First();

            // The weak subscription keeps the thumbs from holding this layout alive. Both thumbs
            // share one handler, which tells them apart by the sender.
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(rightResizeThumb, "DragDelta", Thumb_DragDelta);
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(leftResizeThumb, "DragDelta", Thumb_DragDelta);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only records the drag on the sender, which must be a Thumb; the sizes change in the
        /// measure pass that InvalidateMeasure schedules. Each event overwrites the stored value
        /// rather than adding to it.
        /// </summary>
        public void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);

            Owner.InvalidateMeasure();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Moves a splitter by the stored drag amount. The left thumb trades width between
        /// AccountItems and MailViewer, and the right thumb trades width between MailListView and
        /// MailViewer, so their sum stays the same apart from min/max clamping and rounding. If
        /// both thumbs hold a change, only the left one is applied in this pass and the right one
        /// stays stored for a later measure. Example: a left delta of 20 with AccountItems 200 and
        /// MailViewer 600 gives 220 and 580.
        /// </summary>
        private void ApplyThumbDeltas()
        {
            var leftResizeThumb = (from thumb in Owner.Children.OfType<Thumb>()
                                   where GetHorizontalLayoutPartType(thumb) == HorizontalLayoutPartType.LeftThumb
                                   select thumb).First();

            var rightResizeThumb = (from thumb in Owner.Children.OfType<Thumb>()
                                    where GetHorizontalLayoutPartType(thumb) == HorizontalLayoutPartType.RightThumb
                                    select thumb).First();

            var leftThumbDragDeltaChange = GetThumbDragDelta(leftResizeThumb);
            var rigthThumbDragDeltaChange = GetThumbDragDelta(rightResizeThumb);

            if (!DoubleUtil.IsZero(leftThumbDragDeltaChange))
            {
                var accountItemsLayoutPartDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems];
                var mailViewerLayoutPartDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer];
                ApplyThumbDelta(leftThumbDragDeltaChange, Orientation.Horizontal, accountItemsLayoutPartDefinition, mailViewerLayoutPartDefinition);
                // Clearing the stored delta keeps the same drag from being applied again on the
                // next measure pass.
                SetThumbDragDelta(leftResizeThumb, 0);

            }
            else if (!DoubleUtil.IsZero(rigthThumbDragDeltaChange))
            {
                var mailListViewLayoutPartDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView];
                var mailViewerLayoutPartDefinition = LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer];
                ApplyThumbDelta(rigthThumbDragDeltaChange, Orientation.Horizontal, mailListViewLayoutPartDefinition, mailViewerLayoutPartDefinition);
                SetThumbDragDelta(rightResizeThumb, 0);
            }
        }

        /// <summary>
        /// Returns null when no child carries the tag, and the measure and arrange passes would
        /// then fail, so every definition needs a matching child.
        /// </summary>
        private FrameworkElement FindFrameworkElement(HorizontalLayoutPartType layoutPart)
        {
            return Owner.Children.OfType<FrameworkElement>().FirstOrDefault(x => GetHorizontalLayoutPartType(x) == layoutPart);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Order matters here. DPI is read first because rounding uses it, drags are applied before
        /// fitting so the fit sees the dragged widths, and definitions are fitted before children
        /// are measured with them. An AutoWidth or AutoHeight part is measured unconstrained on
        /// that axis. When its desired size differs from the size cached on the definition, the
        /// cache and the definition's size are updated and the layout is fitted again. Example: an
        /// AutoWidth child that now wants 212.4 gives width 212 at scale 1.
        /// </summary>
        public override Size MeasureOverride(Size availableSize)
        {
            UpdateDpi();
            double maxWidth = 0;
            double maxHeight = 0;
            ApplyThumbDeltas();
            AdjustLayoutPartsToFit(availableSize);
            var layoutPartsRemeasured = false;
            foreach (var definition in LayoutPartDefinitionsMap.Values)
            {
                var layoutPart = GetHorizontalLayoutPartType(definition);
                var frameworkElement = FindFrameworkElement(layoutPart);
                // Fixed axes get exactly the definition's size; auto axes get infinity so that
                // DesiredSize reports the content's natural size.
                frameworkElement.Measure(new Size(
                    definition.AutoWidth ? double.PositiveInfinity : definition.Width,
                    definition.AutoHeight ? double.PositiveInfinity : definition.Height));
                // Comparing against the cache rather than the current Width avoids a refit when
                // the content is unchanged but fitting has since resized or clamped the
                // definition.
                if (definition.AutoWidth &&
                    !DoubleUtil.AreClose(GetDesiredSizeCache(definition).Width,
                        frameworkElement.DesiredSize.Width))
                {
                    SetDesiredSizeCache(definition, new Size(frameworkElement.DesiredSize.Width,
                        GetDesiredSizeCache(definition).Height));
                    definition.Width = RoundLayoutValue(frameworkElement.DesiredSize.Width);
                    layoutPartsRemeasured = true;
                }
                if (definition.AutoHeight &&
                    !DoubleUtil.AreClose(
                        GetDesiredSizeCache(definition).Height,
                        frameworkElement.DesiredSize.Height))
                {
                    SetDesiredSizeCache(definition, new Size(GetDesiredSizeCache(definition).Width,
                        frameworkElement.DesiredSize.Height));
                    definition.Height = RoundLayoutValue(frameworkElement.DesiredSize.Height);
                    layoutPartsRemeasured = true;
                }
                if (layoutPartsRemeasured)
                {
                    AdjustLayoutPartsToFit(availableSize);
                }
            }

            // Each finite axis reports the full available size; an unbounded axis reports maxWidth
            // or maxHeight, both of which stay 0 here.
            var desiredSize = new Size
            {
                Width = double.IsPositiveInfinity(availableSize.Width)
                    ? maxWidth
                    : availableSize.Width,
                Height = double.IsPositiveInfinity(availableSize.Height)
                    ? maxHeight
                    : availableSize.Height,
            };
            if (!Owner.UseLayoutRounding)
            {
                return desiredSize;
            }
            return RoundLayoutSize(desiredSize);
        }

        /// <summary>
        /// Places parts left to right in definition order. Each part other than Banderol advances
        /// the x offset by its width, while Banderol, placed at the current x, instead pushes every
        /// later part down by its height. Example in order AccountItems 200, LeftThumb 5, Banderol
        /// 40 high, MailListView: Banderol lands at (205, 0) and MailListView at (205, 40).
        /// </summary>
        public override Size ArrangeOverride(Size finalSize)
        {
            double offset = 0;
            double bottomOffset = 0;
            foreach (var definition in LayoutPartDefinitionsMap.Values)
            {
                var layoutPart = GetHorizontalLayoutPartType(definition);
                var frameworkElement = FindFrameworkElement(layoutPart);
                frameworkElement.Arrange(new Rect(offset, bottomOffset,
                    definition.Width, definition.Height));
                if (layoutPart == HorizontalLayoutPartType.Banderol)
                    bottomOffset += definition.Height;
                else
                    offset += definition.Width;
            }

            // Untagged children are arranged into an empty rectangle at the origin, so they take
            // no space.
            foreach (var child in Owner.Children.OfType<UIElement>())
            {
                if (GetHorizontalLayoutPartType(child) == HorizontalLayoutPartType.None)
                {
                    child.Arrange(new Rect(0, 0, 0, 0));
                }
            }
            return finalSize;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sums every part except Banderol, thumbs included, because Banderol sits above other
        /// parts rather than beside them.
        /// </summary>
        private double CalculateTotalWidth()
        {
            double width = 0;
            foreach (var definition in LayoutPartDefinitionsMap.Values)
            {
                if (GetHorizontalLayoutPartType(definition) != HorizontalLayoutPartType.Banderol)
                    width += definition.Width;
            }

            return width;
        }

        /// <summary>
        /// Both priority lists hold the same order: MailViewer absorbs a width difference first,
        /// then AccountItems, then MailListView. Fitting never resizes the thumbs.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByExpandPriority()
        {
            return new List<LayoutPartDefinition>
            {
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView],
            };
        }

        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByShrinkPriority()
        {
            return new List<LayoutPartDefinition>
            {
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems],
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView],
            };
        }

        /// <summary>
        /// Widths are fitted before heights, and each axis is left as it is when the container is
        /// unbounded on it.
        /// </summary>
        private void AdjustLayoutPartsToFit(Size containerSize)
        {
            AdjustLayoutPartWidthsToFit(containerSize.Width);
            AdjustLayoutPartHeightsToFit(containerSize.Height);
        }

        /// <summary>
        /// AccountItems and LeftThumb span the full height. MailListView, RightThumb and MailViewer
        /// get what remains below Banderol, whose own height is left untouched. Example: a
        /// container of 800 with Banderol 40 gives 800 and 760.
        /// </summary>
        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            if (double.IsPositiveInfinity(containerHeight))
                return;

            foreach (var definition in LayoutPartDefinitionsMap.Values)
            {
                var layoutPart = GetHorizontalLayoutPartType(definition);
                if (layoutPart == HorizontalLayoutPartType.AccountItems
                    || layoutPart == HorizontalLayoutPartType.LeftThumb)
                {
                    definition.Height = containerHeight;
                }
                else if (layoutPart == HorizontalLayoutPartType.MailListView
                         || layoutPart == HorizontalLayoutPartType.RightThumb
                         || layoutPart == HorizontalLayoutPartType.MailViewer)
                {
                    definition.Height = containerHeight - LayoutPartDefinitionsMap[HorizontalLayoutPartType.Banderol].Height;
                }
            }
        }

        /// <summary>
        /// Hands the gap between the container and the summed width to the parts in priority order.
        /// ApplyDelta clamps each part to its min/max, so any remainder passes to the next part.
        /// Example: container 1000, total 900, and MailViewer able to grow only 60 more gives
        /// MailViewer +60, then AccountItems +40. If all three parts are clamped, the total simply
        /// stays off.
        /// </summary>
        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            if (double.IsPositiveInfinity(containerWidth))
                return;

            var totalWidth = CalculateTotalWidth();
            if (!DoubleUtil.AreClose(totalWidth, containerWidth))
            {
                var definitionsToExpandOrShrink = DoubleUtil.LessThan(totalWidth, containerWidth)
                    ? GetLayoutPartDataSortedByExpandPriority()
                    : GetLayoutPartDataSortedByShrinkPriority();

                foreach (var definition in definitionsToExpandOrShrink)
                {
                    // Recomputed on each pass so that only the amount not absorbed by the previous
                    // part is handed on.
                    double delta = containerWidth - totalWidth;

                    ApplyDelta(definition, Orientation.Horizontal, delta);
                    totalWidth = CalculateTotalWidth();
                    if (DoubleUtil.AreClose(totalWidth, containerWidth))
                    {
                        break;
                    }
                }
            }


            // Banderol spans exactly the three parts it sits above. This runs even when widths
            // already fit, but not when the width is unbounded.
            LayoutPartDefinitionsMap[HorizontalLayoutPartType.Banderol].Width =
                LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailListView].Width
                + LayoutPartDefinitionsMap[HorizontalLayoutPartType.RightThumb].Width
                + LayoutPartDefinitionsMap[HorizontalLayoutPartType.MailViewer].Width;
        }

        #endregion
    }
}
