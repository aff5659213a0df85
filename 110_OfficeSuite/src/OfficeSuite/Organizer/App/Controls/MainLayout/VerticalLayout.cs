/*
 * Lays out the main window's parts in two columns. On the left, the account list and a
 * horizontal-resize thumb sit side by side; on the right, a banner, the mail list, a
 * vertical-resize thumb and the mail viewer are stacked top to bottom and share one width.
 * Children and part definitions are matched through the VerticalLayoutPartType attached property.
 * A thumb drag only records a delta and invalidates measure. MeasureOverride then applies that
 * delta, snaps the account list width, fits widths and heights to the available size and measures
 * each part. ArrangeOverride positions the parts from the stored widths and heights, using
 * rightColumnWidth and the definitions map as the shared state.
 */
using QuareFen.Wpf.Windows.FrameworkFork;
using OfficeSuite.Framework.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public class VerticalLayout : LayoutBase
    {
        /// <summary>
        /// Tags both child elements and LayoutPartDefinitions with their role. The default None
        /// marks an element as not belonging to this layout.
        /// </summary>
        public static readonly DependencyProperty VerticalLayoutPartTypeProperty =
            DependencyProperty.RegisterAttached("VerticalLayoutPartType", typeof(VerticalLayoutPartType),
                typeof(VerticalLayout), new PropertyMetadata(VerticalLayoutPartType.None));

        /// <summary>
        /// Order matters: ArrangeOverride stacks these top to bottom in this order, so the banner
        /// is at y=0.
        /// </summary>
        private static VerticalLayoutPartType[] RightColumnParts =
        {
            VerticalLayoutPartType.Banderol,
            VerticalLayoutPartType.MailListView,
            VerticalLayoutPartType.VerticalThumb,
            VerticalLayoutPartType.MailViewer
        };

        /// <summary>
        /// Arranged left to right in this order, so the horizontal thumb sits just right of the
        /// account list.
        /// </summary>
        private static VerticalLayoutPartType[] LeftColumnParts =
        {
            VerticalLayoutPartType.AccountItems,
            VerticalLayoutPartType.HorizontalThumb
        };

        /// <summary>
        /// The width shared by every right-column part. The fitting code changes it and
        /// UpdateRightColumnPartWidth copies it into each right part's Width.
        /// </summary>
        private double rightColumnWidth;
        /// <summary>
        /// There is one definition per part type. Lookups by indexer throw KeyNotFoundException, so
        /// every part type named in the two column arrays needs a definition.
        /// </summary>
        protected Dictionary<VerticalLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap = new Dictionary<VerticalLayoutPartType, LayoutPartDefinition>();

        public VerticalLayout(MainLayoutPanel panel, IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
        {
            foreach (LayoutPartDefinition partDefinition in layoutPartDefinitions)
            {
                // Add throws ArgumentException if two definitions carry the same part type.
                LayoutPartDefinitionsMap.Add(GetVerticalLayoutPartType(partDefinition), partDefinition);
            }

            Owner = panel;

            // First throws if the panel has no thumb with this tag, so both thumbs must already be
            // children of the panel when the layout is constructed.
            Thumb horizontalSplitter = Owner.Children.OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.HorizontalThumb);
            Thumb verticalSplitter = Owner.Children.OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.VerticalThumb);

            // A weak subscription, so the thumbs do not keep this layout alive after the panel
            // drops it.
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(horizontalSplitter, "DragDelta", HorizontalThumb_DragDelta);
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(verticalSplitter, "DragDelta", VerticalThumb_DragDelta);
        }

        public static void SetVerticalLayoutPartType(DependencyObject element, VerticalLayoutPartType value)
        {
            element.SetValue(VerticalLayoutPartTypeProperty, value);
        }

        public static VerticalLayoutPartType GetVerticalLayoutPartType(DependencyObject element)
        {
            return (VerticalLayoutPartType)element.GetValue(VerticalLayoutPartTypeProperty);
        }

        /// <summary>
        /// Returns definitions in the order of the given types, which is what makes arrange and the
        /// sums follow the column order.
        /// </summary>
        protected IEnumerable<LayoutPartDefinition> GetLayoutPartDefinition(IEnumerable<VerticalLayoutPartType> layoutParts)
        {
            var layoutPartDefinitions = new List<LayoutPartDefinition>();
            foreach (var layoutPart in layoutParts)
            {
                layoutPartDefinitions.Add(LayoutPartDefinitionsMap[layoutPart]);
            }
            return layoutPartDefinitions;
        }

        /// <summary>
        /// Dragging the vertical thumb changes heights, so only VerticalChange is recorded. The
        /// delta is applied in the next MeasureOverride, not here.
        /// </summary>
        public void VerticalThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.VerticalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Dragging the horizontal thumb changes widths, so only HorizontalChange is recorded.
        /// </summary>
        public void HorizontalThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the account list out of the range between its compact maximum and expanded
        /// minimum. A width there snaps up to the expanded minimum if it is past the compact
        /// maximum and the right column stays at or above its minimum, or down to MinWidth
        /// otherwise, and the right column absorbs the difference.
        /// Example: with compact max 60, expanded min 200 and width 150, the list grows by 50 to
        /// 200 and the right column shrinks by 50.
        /// </summary>
        private void EnsureAccountItemsMinExpandedWidth()
        {
            LayoutPartDefinition itemLayoutPartDef = LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems];
            var itemsElement = FindFrameworkElement(VerticalLayoutPartType.AccountItems);
            var rightColumnWidthMinValue = GetRightColumnWidthMinValue();
            
            if (DoubleUtil.LessThan(itemLayoutPartDef.Width, itemLayoutPartDef.MinExpandedWidth))
            {
                if (DoubleUtil.GreaterThan(itemLayoutPartDef.Width, itemLayoutPartDef.MaxCompactWidth)
                    && !DoubleUtil.LessThan(rightColumnWidth - (itemLayoutPartDef.MinExpandedWidth - itemLayoutPartDef.Width), rightColumnWidthMinValue))
                {
                    // Expand AccountItems part
                    double itemsExpansion = itemLayoutPartDef.MinExpandedWidth - itemLayoutPartDef.Width;
                    itemLayoutPartDef.Width = itemLayoutPartDef.Width + itemsExpansion;
                    rightColumnWidth -= itemsExpansion;

                    // Switches to Expanded only if the element was Compact, so other modes such as
                    // PinnedOverContent are left alone.
                    if (CompactControlProperties.GetDisplayMode(itemsElement) == DisplayMode.Compact)
                    {
                        CompactControlProperties.SetDisplayMode(itemsElement, DisplayMode.Expanded);
                    }
                }
                else
                {
                    // Compact AccountItems part
                    double itemsCompaction = itemLayoutPartDef.MinWidth - itemLayoutPartDef.Width;
                    // itemsCompaction is MinWidth minus Width, which is negative when the list is
                    // wider than MinWidth. Example: MinWidth 48 and Width 150 give -102, so the
                    // list becomes 48 and the right column grows by 102.
                    itemLayoutPartDef.Width = itemLayoutPartDef.Width + itemsCompaction;
                    rightColumnWidth -= itemsCompaction;
                    CompactControlProperties.SetDisplayMode(itemsElement, DisplayMode.Compact);
                }
            }
            else if (CompactControlProperties.GetDisplayMode(itemsElement) == DisplayMode.Compact)
            {
                // At or above the expanded minimum, a Compact list is switched back to Expanded.
                CompactControlProperties.SetDisplayMode(itemsElement, DisplayMode.Expanded);
            }
        }

        /// <summary>
        /// Applies at most one thumb's delta per measure, and the horizontal thumb wins. A pending
        /// vertical delta is not reset here, so it is applied on a later measure once the
        /// horizontal delta is zero.
        /// </summary>
        private void ApplyThumbDeltas()
        {
            Thumb horizontalThumb = Owner.Children.OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.HorizontalThumb);
            Thumb verticalThumb = Owner.Children.OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.VerticalThumb);
            double horizontalDelta = GetThumbDragDelta(horizontalThumb);
            double verticalDelta = GetThumbDragDelta(verticalThumb);

            if (!DoubleUtil.IsZero(horizontalDelta))
            {
                LayoutPartDefinition leftColumnPartDefinition = LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems];
                // The account list is bounded by its own MinWidth and MaxWidth, and the right
                // column by its minimum with no upper limit. ApplyThumbDelta updates both Value
                // fields, which are then copied back.
                var leftBoundaryValue = new BoundaryValue()
                {
                    MinValue = leftColumnPartDefinition.MinWidth,
                    MaxValue = leftColumnPartDefinition.MaxWidth,
                    Value = leftColumnPartDefinition.Width
                };
                var rightBoundaryValue = new BoundaryValue()
                {
                    MinValue = GetRightColumnWidthMinValue(),
                    MaxValue = double.PositiveInfinity,
                    Value = rightColumnWidth,
                };

                ApplyThumbDelta(horizontalDelta, leftBoundaryValue, rightBoundaryValue);

                leftColumnPartDefinition.Width = leftBoundaryValue.Value;
                rightColumnWidth = rightBoundaryValue.Value;
                // Reset so the same drag movement is not applied again on the next measure.
                SetThumbDragDelta(horizontalThumb, 0);
            }
            else if (!DoubleUtil.IsZero(verticalDelta))
            {
                LayoutPartDefinition mailListLayoutPartDef = LayoutPartDefinitionsMap[VerticalLayoutPartType.MailListView];
                LayoutPartDefinition mailViewerPartDef = LayoutPartDefinitionsMap[VerticalLayoutPartType.MailViewer];

                // The vertical thumb trades height between the mail list and the mail viewer.
                ApplyThumbDelta(verticalDelta, Orientation.Vertical, mailListLayoutPartDef, mailViewerPartDef);
                SetThumbDragDelta(verticalThumb, 0);
            }
        }

        /// <summary>
        /// Returns null when no child has this tag. The measure and arrange loops call methods on
        /// the result, so every defined part needs a matching child.
        /// </summary>
        private FrameworkElement FindFrameworkElement(VerticalLayoutPartType layoutPart)
        {
            return Owner.Children.OfType<FrameworkElement>()
                .FirstOrDefault(x => GetVerticalLayoutPartType(x) == layoutPart);
        }

        public override bool TryGetLayoutPartDefinitionFromElement(DependencyObject element, out LayoutPartDefinition partDefinition)
        {
            partDefinition = null;
            bool result = false;
            // Untagged elements return false without consulting the map.
            var verticalLayoutPartType = GetVerticalLayoutPartType(element);
            if (verticalLayoutPartType != VerticalLayoutPartType.None)
            {
                result = LayoutPartDefinitionsMap.TryGetValue(verticalLayoutPartType, out partDefinition);
            }

            return result;
        }

        protected override bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition, out FrameworkElement frameworkElement)
        {
            frameworkElement = null;
            var result = false;

            // Reads the tag from the definition itself, which is how definitions are matched to
            // child elements.
            var verticalLayoutPartType = GetVerticalLayoutPartType(partDefinition);
            if (verticalLayoutPartType != VerticalLayoutPartType.None)
            {
                frameworkElement = FindFrameworkElement(verticalLayoutPartType);
                result = frameworkElement != null;
            }

            return result;
        }

        /// <summary>
        /// The order of steps matters. The pending drag is applied first, the account list is then
        /// snapped out of its in-between range, and widths and heights are fitted to availableSize
        /// before any child is measured. width and height stay 0, so an unbounded dimension reports
        /// 0 as the desired size.
        /// </summary>
        public override Size MeasureOverride(Size availableSize)
        {
            UpdateDpi();

            double width = 0;
            double height = 0;

            ApplyThumbDeltas();
            EnsureAccountItemsMinExpandedWidth();
            AdjustLayoutPartsToFit(availableSize);

            bool needAnotherMeasurementPass = false;

            foreach (LayoutPartDefinition partDefinition in LayoutPartDefinitionsMap.Values)
            {
                var verticalLayoutPart = GetVerticalLayoutPartType(partDefinition);
                var frameworkElement = FindFrameworkElement(verticalLayoutPart);
                // Auto-sized dimensions are measured with infinity so the element reports its
                // natural size. Fixed dimensions are measured with the stored value.
                var partMeasureSize = new Size(partDefinition.AutoWidth ? double.PositiveInfinity : partDefinition.Width,
                    partDefinition.AutoHeight ? double.PositiveInfinity : partDefinition.Height);
                frameworkElement.Measure(partMeasureSize);

                // The cached desired size prevents a refit when the element reports the same size
                // as before. Only a changed size updates the stored Width and sets the flag.
                if (partDefinition.AutoWidth && !DoubleUtil.AreClose(GetDesiredSizeCache(partDefinition).Width, frameworkElement.DesiredSize.Width))
                {
                    SetDesiredSizeCache(partDefinition, new Size(frameworkElement.DesiredSize.Width, GetDesiredSizeCache(partDefinition).Height));
                    partDefinition.Width = RoundLayoutValue(frameworkElement.DesiredSize.Width);
                    needAnotherMeasurementPass = true;
                }

                if (partDefinition.AutoHeight && !DoubleUtil.AreClose(GetDesiredSizeCache(partDefinition).Height, frameworkElement.DesiredSize.Height))
                {
                    SetDesiredSizeCache(partDefinition, new Size(GetDesiredSizeCache(partDefinition).Width, frameworkElement.DesiredSize.Height));
                    // Heights are rounded in the same way as widths before they are stored.
                    partDefinition.Height = RoundLayoutValue(frameworkElement.DesiredSize.Height);
                    needAnotherMeasurementPass = true;
                }

                // Once set, the flag stays true for the rest of the loop, so every later part also
                // triggers a refit.
                if (needAnotherMeasurementPass)
                    AdjustLayoutPartsToFit(availableSize);
            }

            // An infinite available dimension yields 0, and a finite one yields the full available
            // size.
            Size gridSize = new Size
            {
                Width = double.IsPositiveInfinity(availableSize.Width) ? width : availableSize.Width,
                Height = double.IsPositiveInfinity(availableSize.Height) ? height : availableSize.Height
            };

            return Owner.UseLayoutRounding ? RoundLayoutSize(gridSize) : gridSize;
        }

        public override Size ArrangeOverride(Size finalSize)
        {
            // Makes every tagged child visible before positioning.
            EnableVerticalParts();

            double leftArrangeOffset = 0;
            foreach (LayoutPartDefinition partDefinition in GetLayoutPartDefinition(LeftColumnParts))
            {
                var frameworkElement = FindFrameworkElement(GetVerticalLayoutPartType(partDefinition));
                frameworkElement.Arrange(new Rect(leftArrangeOffset, 0, partDefinition.Width, partDefinition.Height));
                
                // A part pinned over the content is arranged at its full width but advances the
                // offset only by MinWidth, and ZIndex 1 draws it above the right column. Example:
                // Width 250 and MinWidth 48 start the next part at x=48, so the list overlaps the
                // right column by 202.
                if (CompactControlProperties.GetDisplayMode(frameworkElement) != DisplayMode.PinnedOverContent)
                {
                    leftArrangeOffset += partDefinition.Width;
                }
                else
                {
                    leftArrangeOffset += partDefinition.MinWidth;
                    frameworkElement.SetValue(Panel.ZIndexProperty, 1);
                }
            }

            double rightArrangeOffset = 0;
            foreach (LayoutPartDefinition partDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                var frameworkElement = FindFrameworkElement(GetVerticalLayoutPartType(partDefinition));
                // Every right part starts at the same x, just after the left column, and the parts
                // stack by their heights.
                frameworkElement.Arrange(new Rect(leftArrangeOffset, rightArrangeOffset, partDefinition.Width, partDefinition.Height));
                rightArrangeOffset += partDefinition.Height;
            }

            HideForeignParts();

            return finalSize;
        }

        private void EnableVerticalParts()
        {
            foreach (var uiElementPart in Owner.Children.OfType<UIElement>())
            {
                var verticalLayoutPartType = GetVerticalLayoutPartType(uiElementPart);
                if (verticalLayoutPartType != VerticalLayoutPartType.None)
                {
                    uiElementPart.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Any element with a tag other than None counts as part of this layout.
        /// </summary>
        protected override bool IsElementFromLayout(UIElement element)
        {
            return GetVerticalLayoutPartType(element) != VerticalLayoutPartType.None;
        }

        #region Adjusting Layout To Fit

        /// <summary>
        /// Uses the same pinned-over-content rule as ArrangeOverride, so the fitted total matches
        /// the space the arranged parts actually occupy.
        /// </summary>
        private double CalculateTotalWidth()
        {
            double result = 0;
            foreach (LayoutPartDefinition partDefinition in GetLayoutPartDefinition(LeftColumnParts))
            {
                VerticalLayoutPartType partType = GetVerticalLayoutPartType(partDefinition);
                var frameworkElement = FindFrameworkElement(partType);
                if (CompactControlProperties.GetDisplayMode(frameworkElement) == DisplayMode.PinnedOverContent)
                {
                    result += partDefinition.MinWidth;
                }
                else
                {
                    result += partDefinition.Width;
                }
            }

            result = result + rightColumnWidth;
            return result;
        }

        /// <summary>
        /// Used for height fitting. The mail viewer comes first, so it absorbs height changes
        /// before the mail list does.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetRightColumnDefinitionsSortedByShrinkPriority()
        {
            return new List<LayoutPartDefinition>
            {
                LayoutPartDefinitionsMap[VerticalLayoutPartType.MailViewer],
                LayoutPartDefinitionsMap[VerticalLayoutPartType.MailListView]
            };
        }

        /// <summary>
        /// The right parts share one width, so the column cannot be narrower than the largest
        /// MinWidth among them.
        /// </summary>
        private double GetRightColumnWidthMinValue()
        {
            double result = double.NegativeInfinity;
            foreach (LayoutPartDefinition partDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                result = Math.Max(result, partDefinition.MinWidth);
            }

            return result;
        }

        /// <summary>
        /// Width fitting changes the right column first. Example: a 1000 container with a left
        /// column totalling 255 and a right column of 800 gives a total of 1055 and a delta of -55,
        /// so the right column becomes 745. If the total still differs afterwards, the account list
        /// takes the remainder.
        /// </summary>
        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            // With unbounded width there is no target to fit, so stored widths stay as they are
            // and the right parts' widths are not refreshed either.
            if (double.IsPositiveInfinity(containerWidth))
            {
                // Skip adjusting width to fit.
                return;
            }

            double totalWidth = CalculateTotalWidth();
            if (!DoubleUtil.AreClose(totalWidth, containerWidth))
            {
                var rightColumnDelta = containerWidth - totalWidth;

                var rightBoundaryValue = new BoundaryValue()
                {
                    Value = rightColumnWidth,
                    MinValue = GetRightColumnWidthMinValue()
                };
                rightColumnWidth = ApplyDelta(rightBoundaryValue, rightColumnDelta);

                totalWidth = CalculateTotalWidth();
                if (!DoubleUtil.AreClose(totalWidth, containerWidth))
                {
                    var leftColumnDelta = containerWidth - totalWidth;

                    ApplyDelta(LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems], Orientation.Horizontal, leftColumnDelta);
                }
            }

            // Runs even when no adjustment was needed, keeping every right part's Width equal to
            // rightColumnWidth.
            UpdateRightColumnPartWidth(rightColumnWidth);
        }

        private void UpdateRightColumnPartWidth(double value)
        {
            foreach (LayoutPartDefinition layoutPartDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                layoutPartDefinition.Width = value;
            }
        }

        private double CalculateRightColumnTotalHeight()
        {
            double totalHeight = 0;
            foreach (LayoutPartDefinition partDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                totalHeight += partDefinition.Height;
            }

            return totalHeight;
        }

        /// <summary>
        /// The left column parts always take the full container height. The right column's
        /// difference is spread across the viewer first, then the list.
        /// </summary>
        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            if (double.IsPositiveInfinity(containerHeight))
            {
                // Skip adjusting height to fit.
                return;
            }

            // A container height close to 36 returns before any part height, including the left
            // column's, is changed.
            if (DoubleUtil.AreClose(containerHeight, 36))
            {
                return;
            }

            foreach (LayoutPartDefinition leftColumnParts in GetLayoutPartDefinition(LeftColumnParts))
            {
                leftColumnParts.Height = containerHeight;
            }

            double totalHeight = CalculateRightColumnTotalHeight();
            if (!DoubleUtil.AreClose(totalHeight, containerHeight))
            {
                foreach (LayoutPartDefinition partDefinition in GetRightColumnDefinitionsSortedByShrinkPriority())
                {
                    // The delta is recomputed from the updated total on each pass. Example: a 700
                    // container and parts summing to 800 ask the viewer for -100, and the list is
                    // asked only for whatever part of it the viewer's bounds refused.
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
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Widths are fitted before heights. The two are independent, since the width code never
        /// changes heights.
        /// </summary>
        private void AdjustLayoutPartsToFit(Size availableSize)
        {
            AdjustLayoutPartWidthsToFit(availableSize.Width);
            AdjustLayoutPartHeightsToFit(availableSize.Height);
        }

        #endregion
    }
}
