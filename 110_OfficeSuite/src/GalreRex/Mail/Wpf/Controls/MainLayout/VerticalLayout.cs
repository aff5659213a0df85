/*
 * Arranges the panel's children in two columns: AccountItems and a splitter thumb side by side on
 * the left, each spanning the full height, and to their right a stack of Banderol, mail list,
 * splitter thumb and mail viewer sharing one width. Children are matched to their
 * LayoutPartDefinition through the VerticalLayoutPartType attached property. Thumb drags only
 * record a delta and invalidate measure. MeasureOverride applies the stored delta, fits widths and
 * heights to the available size, measures each element, and refits when an auto-sized part's
 * desired size changes. ArrangeOverride then places elements from the definitions' sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalreRex.Framework;

namespace GalreRex.Mail.Wpf.Controls.MainLayout
{
    public class VerticalLayout : LayoutBase
    {
        public static readonly DependencyProperty VerticalLayoutPartTypeProperty = DependencyProperty.RegisterAttached(
            "VerticalLayoutPartType", typeof(VerticalLayoutPartType), typeof(VerticalLayout),
            new PropertyMetadata(VerticalLayoutPartType.None));

        /// <summary>
        /// Listed top to bottom: ArrangeOverride stacks these in this order, and all four share the
        /// width held in rightColumnWidth.
        /// </summary>
        private static VerticalLayoutPartType[] RightColumnParts =
        {
            VerticalLayoutPartType.Banderol, VerticalLayoutPartType.MailListView,
            VerticalLayoutPartType.VerticalThumb, VerticalLayoutPartType.MailViewer
        };

        /// <summary>
        /// Listed left to right; ArrangeOverride places them side by side, and the right column
        /// starts after their summed widths.
        /// </summary>
        private static VerticalLayoutPartType[] LeftColumnParts =
        {
            VerticalLayoutPartType.AccountItems, VerticalLayoutPartType.HorizontalThumb
        };

        /// <summary>
        /// Keyed by each definition's own part type. Add in the constructor throws on a duplicate
        /// part, and lookups throw KeyNotFoundException for a part without a definition, so every
        /// part named in the column arrays needs exactly one definition.
        /// </summary>
        protected Dictionary<VerticalLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap =
            new Dictionary<VerticalLayoutPartType, LayoutPartDefinition>();

        public VerticalLayout(MainLayoutPanel panel,
            IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
        {
            foreach (var definition in layoutPartDefinitions)
            {
                LayoutPartDefinitionsMap.Add(GetVerticalLayoutPartType(definition), definition);
            }

            Owner = panel;
            // First throws if either thumb is missing, so both tagged thumbs must already be in
            // Children when the panel raises Initialized.
            var horizontalThumb = Owner.Children
                                                 .OfType<Thumb>().First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.HorizontalThumb);
            var verticalThumb = Owner.Children
                                                 .OfType<Thumb>().First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.VerticalThumb);

            // Subscribed through WeakEventManager, so the thumbs hold no strong reference to this
            // layout.
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(horizontalThumb, "DragDelta",
                HorizontalThumb_DragDelta);
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(verticalThumb, "DragDelta",
                VerticalThumb_DragDelta);
        }

        /// <summary>
        /// Sets the value of <see cref="MainLayout.VerticalLayout.VerticalLayoutPartTypeProperty"/> to a UI element.
        /// </summary>
        /// <param name="element">UI Element that reqires the layout part</param>
        /// <param name="value">Value to set to<see cref="MainLayout.VerticalLayout.VerticalLayoutPartTypeProperty"/></param>
        public static void SetVerticalLayoutPartType(DependencyObject element, VerticalLayoutPartType value)
        {
            element.SetValue(VerticalLayoutPartTypeProperty, value);
        }

        /// <summary>
        /// Gets the value of <see cref="MainLayout.VerticalLayout.VerticalLayoutPartTypeProperty"/> from a UI element.
        /// </summary>
        /// <param name="element">UI Element from which layout part is wanted</param>
        public static VerticalLayoutPartType GetVerticalLayoutPartType(DependencyObject element)
        {
            return (VerticalLayoutPartType)element.GetValue(VerticalLayoutPartTypeProperty);
        }

        /// <summary>
        /// Returns definitions in the order of the given part types, which gives ArrangeOverride
        /// and the size sums their column order.
        /// </summary>
        protected IEnumerable<LayoutPartDefinition> GetLayoutPartDefinition(IEnumerable<VerticalLayoutPartType> layoutParts)
        {
            var layoutPartDefinitions = new List<LayoutPartDefinition>();
            foreach (VerticalLayoutPartType layoutPart in layoutParts)
            {
                layoutPartDefinitions.Add(LayoutPartDefinitionsMap[layoutPart]);
            }

            return layoutPartDefinitions;
        }

        /// <summary>
        /// The drag only stores the change on the thumb and requests a new measure;
        /// ApplyThumbDeltas in MeasureOverride turns it into sizes.
        /// </summary>
        public void VerticalThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.VerticalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// This thumb sits between the columns, so its horizontal change resizes widths.
        /// </summary>
        public void HorizontalThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Only one thumb's delta is applied per pass: if both hold one, the horizontal delta is
        /// applied and the vertical one stays stored for a later measure.
        /// </summary>
        private void ApplyThumbDeltas()
        {
            var horizontalThumb =
                Owner.Children.OfType<Thumb>().First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.HorizontalThumb);
            var verticalThumb =
                Owner.Children.OfType<Thumb>().First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.VerticalThumb);

            var horizontalDelta = GetThumbDragDelta(horizontalThumb);
            var verticalDelta = GetThumbDragDelta(verticalThumb);

            if (!DoubleUtil.IsZero(horizontalDelta))
            {
                var accountItemsDefinition = LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems];
                // The delta is shared between AccountItems, bounded by its own MinWidth and
                // MaxWidth, and the right column, bounded below by the largest right-part MinWidth
                // and unbounded above.
                var accountItemsBoundary = new BoundaryValue
                {
                    MinValue = accountItemsDefinition.MinWidth,
                    MaxValue = accountItemsDefinition.MaxWidth,
                    Value = accountItemsDefinition.Width
                };

                var rightColumnBoundary = new BoundaryValue
                {
                    MinValue = GetRightColumnWidthMinValue(),
                    MaxValue = double.PositiveInfinity,
                    Value = rightColumnWidth
                };

                ApplyThumbDelta(horizontalDelta, accountItemsBoundary, rightColumnBoundary);
                accountItemsDefinition.Width = accountItemsBoundary.Value;
                rightColumnWidth = rightColumnBoundary.Value;

                // Clearing the stored delta keeps the same drag from being applied again on the
                // next measure.
                SetThumbDragDelta(horizontalThumb, 0);
            }
            else if (!DoubleUtil.IsZero(verticalDelta))
            {
                var topPart = LayoutPartDefinitionsMap[VerticalLayoutPartType.MailListView];
                var bottomPart = LayoutPartDefinitionsMap[VerticalLayoutPartType.MailViewer];

                // Splits the vertical change between MailListView above the thumb and MailViewer
                // below it.
                ApplyThumbDelta(verticalDelta, Orientation.Vertical, topPart, bottomPart);

                SetThumbDragDelta(verticalThumb, 0);
            }
        }

        private FrameworkElement FindFrameworkElement(VerticalLayoutPartType layoutPart)
        {
            // Returns null when no child carries the given part type.
            return Owner.Children.OfType<FrameworkElement>().FirstOrDefault(x => GetVerticalLayoutPartType(x) == layoutPart);
        }

        public override Size MeasureOverride(Size availableSize)
        {
            UpdateDpi();

            var desiredWidth = 0d;
            var desiredHeight = 0d;

            // Deltas are applied before fitting, so a dragged size is reconciled with the
            // available size in the same pass.
            ApplyThumbDeltas();

            AdjustLayoutPartsToFit(availableSize);

            var needAdjust = false;

            foreach (LayoutPartDefinition layoutPartDefinition in LayoutPartDefinitionsMap.Values)
            {
                var layoutPart = GetVerticalLayoutPartType(layoutPartDefinition);
                var element = FindFrameworkElement(layoutPart);

                // Auto-sized parts are measured unconstrained in that dimension to learn their
                // natural size; fixed parts get their definition's size.
                var height = layoutPartDefinition.AutoHeight ? double.PositiveInfinity : layoutPartDefinition.Height;
                var width = layoutPartDefinition.AutoWidth ? double.PositiveInfinity : layoutPartDefinition.Width;
                var size = new Size(width, height);
                element.Measure(size);

                if (layoutPartDefinition.AutoWidth)
                {
                    // The cache keeps the refit from running again when the desired width has not
                    // changed since the last pass; a changed value is rounded into the
                    // definition's Width.
                    if (!DoubleUtil.AreClose(GetDesiredSizeCache(layoutPartDefinition).Width, element.DesiredSize.Width))
                    {
                        SetDesiredSizeCache(layoutPartDefinition,
                            new Size(element.DesiredSize.Width, GetDesiredSizeCache(layoutPartDefinition).Height));
                        layoutPartDefinition.Width = RoundLayoutValue(element.DesiredSize.Width);
                        needAdjust = true;
                    }
                }

                if (layoutPartDefinition.AutoHeight)
                {
                    if (!DoubleUtil.AreClose(GetDesiredSizeCache(layoutPartDefinition).Height,
                        element.DesiredSize.Height))
                    {
                        SetDesiredSizeCache(layoutPartDefinition,
                            new Size(GetDesiredSizeCache(layoutPartDefinition).Width, element.DesiredSize.Height));
                        layoutPartDefinition.Height = RoundLayoutValue(element.DesiredSize.Height);
                        needAdjust = true;
                    }
                }

                // needAdjust is never reset inside the loop, so once one part changes, each later
                // part also triggers a refit. Parts already measured are not re-measured after a
                // refit.
                if (needAdjust)
                {
                    AdjustLayoutPartsToFit(availableSize);
                }
            }

            // A bounded dimension reports the full available size; an unbounded one reports 0, the
            // starting value of desiredWidth or desiredHeight.
            var resultSize = new Size(double.IsPositiveInfinity(availableSize.Width) ? desiredWidth : availableSize.Width,
                double.IsPositiveInfinity(availableSize.Height) ? desiredHeight : availableSize.Height);
            return Owner.UseLayoutRounding ? RoundLayoutSize(resultSize) : resultSize;
        }

        public override Size ArrangeOverride(Size finalSize)
        {
            var left = 0d;
            var top = 0d;

            // Left-column parts start at y = 0 and use the height set by
            // AdjustLayoutPartHeightsToFit, which is the container height when it is bounded.
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(LeftColumnParts))
            {
                var layoutPart = GetVerticalLayoutPartType(layoutPartDefinition);
                var element = FindFrameworkElement(layoutPart);
                element.Arrange(new Rect(left, 0, layoutPartDefinition.Width, layoutPartDefinition.Height));
                left += layoutPartDefinition.Width;
            }

            top = 0;
            // After the left loop, left holds the summed left-column width, so the right column
            // starts there. For example, AccountItems 200 and HorizontalThumb 5 put the right
            // column at x = 205; Banderol 30, MailListView 300 and VerticalThumb 5 put MailViewer
            // at y = 335.
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                var layoutPart = GetVerticalLayoutPartType(layoutPartDefinition);
                var element = FindFrameworkElement(layoutPart);
                element.Arrange(new Rect(left, top, layoutPartDefinition.Width, layoutPartDefinition.Height));
                top += layoutPartDefinition.Height;
            }

            // Children not tagged with a part are arranged into an empty rectangle at the origin,
            // so they take up no space.
            foreach (UIElement element in Owner.Children.OfType<UIElement>())
            {
                if (GetVerticalLayoutPartType(element) == VerticalLayoutPartType.None)
                {
                    element.Arrange(new Rect(0d, 0d, 0d, 0d));
                }
            }

            return finalSize;
        }

        /// <summary>
        /// The right column counts once, as rightColumnWidth, because all its parts share that
        /// width.
        /// </summary>
        private double CalculateTotalWidth()
        {
            double totalWidth = 0;
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(LeftColumnParts))
            {
                totalWidth += layoutPartDefinition.Width;
            }

            return totalWidth + rightColumnWidth;
        }

        /// <summary>
        /// Shared width of every right-column part; starts at 0 and is set by the width fit and by
        /// horizontal thumb drags.
        /// </summary>
        private double rightColumnWidth;

        /// <summary>
        /// Height gaps go first to MailViewer, then to MailListView; Banderol and VerticalThumb
        /// keep their heights.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetRightColumnDefinitionsSortedByShrinkPriority()
        {
            return new List<LayoutPartDefinition>()
            {
                LayoutPartDefinitionsMap[VerticalLayoutPartType.MailViewer],
                LayoutPartDefinitionsMap[VerticalLayoutPartType.MailListView]
            };
        }

        /// <summary>
        /// Because the right parts share one width, the column can be no narrower than the largest
        /// of their MinWidth values.
        /// </summary>
        private double GetRightColumnWidthMinValue()
        {
            var min = double.NegativeInfinity;
            foreach (var partDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                min = Math.Max(min, partDefinition.MinWidth);
            }

            return min;
        }

        /// <summary>
        /// Skipped when the width is unbounded. Example: container 1000, AccountItems 200,
        /// HorizontalThumb 5 and rightColumnWidth 700 give total 905 and delta +95, offered first
        /// to the right column; only what the total still misses afterwards goes to AccountItems.
        /// </summary>
        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            if (!double.IsPositiveInfinity(containerWidth))
            {
                var totalWidth = CalculateTotalWidth();

                if (!DoubleUtil.AreClose(totalWidth, containerWidth))
                {
                    var delta = containerWidth - totalWidth;

                    var rightColumnBoundaryValue =
                        new BoundaryValue { Value = rightColumnWidth, MinValue = GetRightColumnWidthMinValue() };

                    rightColumnWidth = ApplyDelta(rightColumnBoundaryValue, delta);

                    totalWidth = CalculateTotalWidth();
                    if (!DoubleUtil.AreClose(totalWidth, containerWidth))
                    {
                        delta = containerWidth - totalWidth;

                        ApplyDelta(LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems],
                            Orientation.Horizontal, delta);
                    }
                }

                // Runs even when the totals already matched, so every right part always carries
                // the current column width.
                UpdateRightColumnPartWidth(rightColumnWidth);
            }
        }

        private void UpdateRightColumnPartWidth(double value)
        {
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                layoutPartDefinition.Width = value;
            }
        }

        private double CalculateRightColumnTotalHeight()
        {
            double totalHeight = 0;
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                totalHeight += layoutPartDefinition.Height;
            }

            return totalHeight;
        }

        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            // Skipped when the height is unbounded; otherwise the left-column parts simply take
            // the whole height.
            if (!double.IsPositiveInfinity(containerHeight))
            {
                foreach (var partDefinition in GetLayoutPartDefinition(LeftColumnParts))
                {
                    partDefinition.Height = containerHeight;
                }

                var totalHeight = CalculateRightColumnTotalHeight();
                if (!DoubleUtil.AreClose(totalHeight, containerHeight))
                {
                    foreach (var partDefinition in GetRightColumnDefinitionsSortedByShrinkPriority())
                    {
                        // Recomputed from the current total on each step, so MailListView gets
                        // only what MailViewer could not absorb. Example: container 800 with
                        // heights 30, 300, 5 and 400 gives delta +65 for MailViewer.
                        var delta = containerHeight - totalHeight;
                        var boundaryValue = new BoundaryValue()
                        {
                            MinValue = partDefinition.MinHeight,
                            MaxValue = partDefinition.MaxHeight,
                            Value = partDefinition.Height
                        };

                        partDefinition.Height = ApplyDelta(boundaryValue, delta);

                        totalHeight = CalculateRightColumnTotalHeight();
                        if (DoubleUtil.AreClose(totalHeight, containerHeight))
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widths are fitted before heights; the width pass changes only Width values and the
        /// height pass only Height values.
        /// </summary>
        private void AdjustLayoutPartsToFit(Size availableSize)
        {
            AdjustLayoutPartWidthsToFit(availableSize.Width);
            AdjustLayoutPartHeightsToFit(availableSize.Height);
        }
    }
}
