/*
 * Lays out a MainLayoutPanel in two columns. The left column places the account items and a
 * horizontal-resize thumb side by side. The right column stacks the banderol and the mail list,
 * then a vertical-resize thumb and the mail viewer unless the reading panel is hidden. Children
 * and size definitions both carry a VerticalLayoutPartType attached tag, which is how each part is
 * matched to its element. Thumb drags only store a delta and request a measure pass.
 * MeasureOverride then applies the deltas, snaps the account column to compact or expanded width,
 * fits every part to the available size and measures the elements, and ArrangeOverride places the
 * elements using the resulting sizes.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QuareFen;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Common.Enums;
using static OfficeSuite.Framework.Wpf.CompactControlProperties;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    /// <summary>
    /// An extension for the standard layout panel that adapts a vertical form.
    /// </summary>
    public class VerticalLayout : LayoutBase
    {
        #region AttachedProperties

        /// <summary>
        /// <see cref="VerticalLayoutPartType"/> attached dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalLayoutPartTypeProperty =
            DependencyProperty.RegisterAttached(
                "VerticalLayoutPartType",
                typeof(VerticalLayoutPartType),
                typeof(VerticalLayout),
                new PropertyMetadata(VerticalLayoutPartType.None));

        /// <summary>
        /// Sets the value of the <see cref="VerticalLayoutPartTypeProperty"/> on the provided <paramref name="element"/>.
        /// </summary>
        /// <param name="element">The dependency object to set the value on.</param>
        /// <param name="value">The value to set.</param>
        public static void SetVerticalLayoutPartType(
            DependencyObject element,
            VerticalLayoutPartType value)
        {
            element.SetValue(
                VerticalLayoutPartTypeProperty,
                value);
        }

        /// <summary>
        /// Gets the value of the <see cref="VerticalLayoutPartTypeProperty"/> on the provided <paramref name="element"/>.
        /// </summary>
        /// <param name="element">The dependency object to set the value on.</param>
        public static VerticalLayoutPartType GetVerticalLayoutPartType(
            DependencyObject element)
        {
            return (VerticalLayoutPartType)element.GetValue(
                VerticalLayoutPartTypeProperty);
        }

        #endregion

        /// <summary>
        /// A dictionary that contains <see cref="VerticalLayoutPartType"/> as key and
        /// <see cref="LayoutPartDefinition"/> with custom size properties as value.
        /// </summary>
        protected Dictionary<VerticalLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap = new ();

        /// <summary>
        /// Initializes a new instance of the <see cref="VerticalLayout"/> class.
        /// </summary>
        /// <param name="panel">
        /// The <see cref="MainLayoutPanel"/> where the layout is applied.
        /// </param>
        /// <param name="layoutPartDefinitions">
        /// A collection with <see cref="LayoutPartDefinition"/> with custom size properties for each
        /// <see cref="VerticalLayoutPartType"/>.
        /// </param>
        public VerticalLayout(
            MainLayoutPanel panel,
            IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
        {
            // Each definition is keyed by its own attached tag, so definitions must be tagged
            // uniquely; Dictionary.Add throws ArgumentException on a second definition with the
            // same tag, including a second untagged one under None.
            foreach (var layoutPartDefinition in layoutPartDefinitions)
            {
                LayoutPartDefinitionsMap.Add(
                    GetVerticalLayoutPartType(layoutPartDefinition),
                    layoutPartDefinition);
            }

            // Owner must be set before the thumb lookups below, which search its children.
            Owner = panel;

            // First throws InvalidOperationException when no Thumb child is tagged
            // HorizontalThumb, so both thumbs must already be children of the panel when this
            // layout is constructed.
            var thumbHorizontal = Owner.Children
                .OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.HorizontalThumb);

            var thumbVertical = Owner.Children
                .OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.VerticalThumb);

            // Weak subscriptions do not keep this layout alive through the thumbs' events; the
            // handlers only record the movement and request a new measure pass.
            WeakEventManager<Thumb, DragDeltaEventArgs>
                .AddHandler(thumbHorizontal, nameof(Thumb.DragDelta), HorizontalThumb_DragDelta);

            WeakEventManager<Thumb, DragDeltaEventArgs>
                .AddHandler(thumbVertical, nameof(Thumb.DragDelta), VerticalThumb_DragDelta);
        }

        /// <summary>
        /// ArrangeOverride places these left to right in this order, so the thumb sits directly
        /// right of the account items.
        /// </summary>
        private static readonly VerticalLayoutPartType[] LeftColumnParts =
        [
            VerticalLayoutPartType.AccountItems,
            VerticalLayoutPartType.HorizontalThumb
        ];

        /// <summary>
        /// Gets the <see cref="LayoutPartDefinition"/> for each of the provided <paramref name="layoutParts"/>.
        /// </summary>
        /// <param name="layoutParts">The layout parts to look up.</param>
        /// <returns>The matching layout part definitions.</returns>
        protected IEnumerable<LayoutPartDefinition> GetLayoutPartDefinition(
            IEnumerable<VerticalLayoutPartType> layoutParts)
        {
            // Built eagerly into a list; the indexer throws KeyNotFoundException for any part
            // without a definition, so every part listed in LeftColumnParts and RightColumnParts
            // needs one.
            var definitions = new List<LayoutPartDefinition>();
            foreach (var layoutPart in layoutParts)
            {
                definitions.Add(LayoutPartDefinitionsMap[layoutPart]);
            }

            return definitions;
        }

        /// <summary>
        /// Read through ShowMailViewer each time RightColumnParts is enumerated and in
        /// IsElementFromLayout, so a change affects the next measure and arrange passes.
        /// </summary>
        internal MailLayoutOptions MailLayoutOptions { get; set; }

        /// <summary>
        /// The viewer is shown unless HideReadingPanel is set in the options.
        /// </summary>
        private bool ShowMailViewer => !MailLayoutOptions.HasFlag(MailLayoutOptions.HideReadingPanel);

        /// <summary>
        /// Top-to-bottom order for ArrangeOverride, built anew on each enumeration from the current
        /// options; with the reading panel hidden only Banderol and MailListView are sized and
        /// placed by the column passes.
        /// </summary>
        private IEnumerable<VerticalLayoutPartType> RightColumnParts
        {
            get
            {
                yield return VerticalLayoutPartType.Banderol;
                yield return VerticalLayoutPartType.MailListView;

                if (ShowMailViewer)
                {
                    yield return VerticalLayoutPartType.VerticalThumb;
                    yield return VerticalLayoutPartType.MailViewer;
                }
            }
        }

        /// <summary>
        /// Invoked when the <see cref="Thumb"/> that is responsible for resizing the mail list and the mail viewer
        /// is being moved vertically.
        /// </summary>
        /// <param name="sender">The touched <see cref="Thumb"/>.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> with vertical movement value.</param>
        public void VerticalThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Only stores the movement on the thumb; the resize itself happens in ApplyThumbDeltas
            // during the measure pass that InvalidateMeasure schedules.
            SetThumbDragDelta(sender as Thumb, e.VerticalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Invoked when the <see cref="Thumb"/> that is responsible for resizing the account items column is being
        /// moved horizontally.
        /// </summary>
        /// <param name="sender">The touched <see cref="Thumb"/>.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> with horizontal movement value.</param>
        public void HorizontalThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Deferred like the vertical thumb; the stored horizontal change is consumed in
            // ApplyThumbDeltas.
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the account column out of the range between MinWidth and MinExpandedWidth by
        /// snapping it up to MinExpandedWidth or down to MinWidth. The difference is moved to or
        /// from rightColumnWidth, so the combined width stays the same, and the element's
        /// DisplayMode is switched to match.
        /// </summary>
        private void EnsureAccountItemsMinExpandedWidth()
        {
            var accountItemsLayoutPart = LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems];
            var accountItemsFrameworkElement = FindFrameworkElement(VerticalLayoutPartType.AccountItems);
            // Needed by the expand test, which only widens the account column when shrinking the
            // right column by the required amount keeps it at or above this minimum.
            var rightColumnWidthMinValue = GetRightColumnWidthMinValue();
            // Compact case example: MinWidth 48 and Width 60 (not above MaxCompactWidth 60) give
            // adjust -12, so the account column becomes 48, the right column gains 12 and the
            // element is forced to CompactOnly; a wider value also ends here when the right column
            // cannot give up enough width.
            if (accountItemsLayoutPart.Width.LessThan(accountItemsLayoutPart.MinExpandedWidth))
            {
                // A width above the compact maximum is widened to the expanded minimum when the
                // right column stays at or above its minimum. For example, with MaxCompactWidth
                // 60, MinExpandedWidth 200 and Width 120, the account column grows by 80 and the
                // right column shrinks by 80.
                if (accountItemsLayoutPart.Width.GreaterThan(accountItemsLayoutPart.MaxCompactWidth)
                    && !(rightColumnWidth - (accountItemsLayoutPart.MinExpandedWidth - accountItemsLayoutPart.Width)).LessThan(rightColumnWidthMinValue))
                {
                    // Make it expanded
                    double adjust = accountItemsLayoutPart.MinExpandedWidth - accountItemsLayoutPart.Width;
                    accountItemsLayoutPart.Width += adjust;
                    rightColumnWidth -= adjust;

                    if (GetDisplayMode(accountItemsFrameworkElement) == DisplayMode.CompactOnly)
                    {
                        SetDisplayMode(accountItemsFrameworkElement, DisplayMode.ExpandedAndCompact);
                    }
                }
                else
                {
                    // Make it compact
                    double adjust = accountItemsLayoutPart.MinWidth - accountItemsLayoutPart.Width;
                    accountItemsLayoutPart.Width += adjust;
                    rightColumnWidth -= adjust;
                    SetDisplayMode(accountItemsFrameworkElement, DisplayMode.CompactOnly);
                }
            }
            else if (GetDisplayMode(accountItemsFrameworkElement) == DisplayMode.CompactOnly)
            {
                // Make it expanded
                SetDisplayMode(accountItemsFrameworkElement, DisplayMode.ExpandedAndCompact);
            }
        }

        /// <summary>
        /// Consumes the deltas stored by the drag handlers. A horizontal delta moves width between
        /// the account items and the right column, and a vertical one moves height between the mail
        /// list and the mail viewer. Only one delta is applied per pass, so a pending vertical
        /// delta waits while a horizontal one is non-zero.
        /// </summary>
        private void ApplyThumbDeltas()
        {
            var thumbHorizontal = Owner.Children
                .OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.HorizontalThumb);

            var thumbVertical = Owner.Children
                .OfType<Thumb>()
                .First(t => GetVerticalLayoutPartType(t) == VerticalLayoutPartType.VerticalThumb);

            double deltaHorizontal = GetThumbDragDelta(thumbHorizontal);
            double deltaVertical = GetThumbDragDelta(thumbVertical);

            if (!DoubleUtil.IsZero(deltaHorizontal))
            {
                // Use custom code to apply deltas
                var accItemsSize = LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems];

                // The account column is bounded by its own MinWidth and MaxWidth, while the right
                // column has no upper bound but may not fall below the largest MinWidth among its
                // parts.
                var accItemsValue = new BoundaryValue
                {
                    MinValue = accItemsSize.MinWidth,
                    MaxValue = accItemsSize.MaxWidth,
                    Value = accItemsSize.Width,
                };

                var rightColumnValue = new BoundaryValue
                {
                    MinValue = GetRightColumnWidthMinValue(),
                    MaxValue = double.PositiveInfinity,
                    Value = rightColumnWidth,
                };

                // The adjusted widths are read back from the two boundary objects after this call
                // and stored in the definition and in rightColumnWidth.
                ApplyThumbDelta(deltaHorizontal, accItemsValue, rightColumnValue);

                accItemsSize.Width = accItemsValue.Value;
                rightColumnWidth = rightColumnValue.Value;

                // Cleared so later measure passes do not apply the same movement again.
                SetThumbDragDelta(thumbHorizontal, 0);
            }
            else if (!DoubleUtil.IsZero(deltaVertical))
            {
                // Use standard code to apply deltas
                var mailListSize = LayoutPartDefinitionsMap[VerticalLayoutPartType.MailListView];
                var mailViewerSize = LayoutPartDefinitionsMap[VerticalLayoutPartType.MailViewer];

                // Unlike the horizontal case, this uses the base overload that works directly on
                // two definitions along an orientation.
                ApplyThumbDelta(
                    deltaVertical,
                    Orientation.Vertical,
                    mailListSize,
                    mailViewerSize);

                // Cleared for the same reason as the horizontal delta.
                SetThumbDragDelta(thumbVertical, 0);
            }
        }

        /// <summary>
        /// Returns the first panel child tagged with the given part type, or null when no child
        /// carries it.
        /// </summary>
        private FrameworkElement FindFrameworkElement(VerticalLayoutPartType layoutPart)
        {
            return Owner.Children
                .OfType<FrameworkElement>()
                .FirstOrDefault(x => GetVerticalLayoutPartType(x) == layoutPart);
        }

        /// <inheritdoc />
        public override bool TryGetLayoutPartDefinitionFromElement(DependencyObject element, out LayoutPartDefinition partDefinition)
        {
            partDefinition = null;

            bool result = false;

            // Untagged elements return false without a lookup, so a definition stored under None
            // is never matched to an element here.
            var verticalLayoutPart = GetVerticalLayoutPartType(element);
            if (verticalLayoutPart != VerticalLayoutPartType.None)
            {
                result = LayoutPartDefinitionsMap.TryGetValue(verticalLayoutPart, out partDefinition);
            }

            return result;
        }

        /// <inheritdoc />
        protected override bool TryGetFrameworkElementFromLayoutPartDefinition(
            LayoutPartDefinition partDefinition,
            out FrameworkElement frameworkElement)
        {
            frameworkElement = null;

            bool result = false;

            // Definitions carry the same attached tag as elements, which is how a definition is
            // matched back to its panel child.
            var verticalLayoutPart = GetVerticalLayoutPartType(partDefinition);
            if (verticalLayoutPart != VerticalLayoutPartType.None)
            {
                frameworkElement = FindFrameworkElement(verticalLayoutPart);
                result = frameworkElement != null;
            }

            return result;
        }

        /// <summary>
        /// Invoked when determining size of the parent <see cref="MainLayoutPanel"/>.
        /// </summary>
        /// <param name="availableSize">Available size of the panel that needs to be calculated.</param>
        /// <returns>Size of the panel.</returns>
        public override Size MeasureOverride(Size availableSize)
        {
            // Retrieve the DPI scale before measuring
            UpdateDpi();

            double width = 0d;
            double height = 0d;

            // Order matters: pending drags change sizes first, the account column is then snapped
            // to compact or expanded, and fitting runs last so it absorbs whatever the first two
            // steps left over.
            ApplyThumbDeltas();
            EnsureAccountItemsMinExpandedWidth();
            AdjustLayoutPartsToFit(availableSize);

            bool recalculate = false;

            // Each part is measured at its definition size, and an auto-sized dimension is
            // measured unconstrained so the element reports its natural size.
            foreach (LayoutPartDefinition layoutPartDefinition in LayoutPartDefinitionsMap.Values)
            {
                var layoutPart = GetVerticalLayoutPartType(layoutPartDefinition);
                var frameworkElement = FindFrameworkElement(layoutPart);
                var elementSize = new Size(
                    layoutPartDefinition.AutoWidth ? double.PositiveInfinity : layoutPartDefinition.Width,
                    layoutPartDefinition.AutoHeight ? double.PositiveInfinity : layoutPartDefinition.Height);

                frameworkElement.Measure(elementSize);

                // The cache holds the last desired size seen, so a definition is only overwritten
                // when its element reports a new size; for example, a cached width of 180 and a
                // desired width of 187.3 store 187.3, set the part width to the rounded value and
                // request a re-fit.
                if (layoutPartDefinition.AutoWidth)
                {
                    // If the reported width changed, adjust the part width.
                    if (!GetDesiredSizeCache(layoutPartDefinition).Width
                            .AreClose(frameworkElement.DesiredSize.Width))
                    {
                        SetDesiredSizeCache(
                            layoutPartDefinition,
                            new Size(
                                frameworkElement.DesiredSize.Width,
                                GetDesiredSizeCache(layoutPartDefinition).Height));

                        layoutPartDefinition.Width =
                            RoundLayoutValue(frameworkElement.DesiredSize.Width);

                        recalculate = true;
                    }
                }

                if (layoutPartDefinition.AutoHeight)
                {
                    // If the reported height changed, adjust the part height.
                    if (!GetDesiredSizeCache(layoutPartDefinition).Height
                            .AreClose(frameworkElement.DesiredSize.Height))
                    {
                        SetDesiredSizeCache(
                            layoutPartDefinition,
                            new Size(
                                GetDesiredSizeCache(layoutPartDefinition).Width,
                                frameworkElement.DesiredSize.Height));

                        layoutPartDefinition.Height =
                            RoundLayoutValue(frameworkElement.DesiredSize.Height);

                        recalculate = true;
                    }
                }

                // Once set, the flag stays true for the rest of the loop, so fitting reruns after
                // this part and after every later one.
                if (recalculate)
                {
                    AdjustLayoutPartsToFit(availableSize);
                }
            }

            // On a bounded axis the panel asks for the whole available size; only an unbounded
            // axis uses the local width and height values.
            var panelDesiredSize = new Size
            {
                Width = double.IsPositiveInfinity(availableSize.Width) ? width : availableSize.Width,
                Height = double.IsPositiveInfinity(availableSize.Height) ? height : availableSize.Height,
            };

            // With layout rounding enabled, the returned size is rounded through the base helper,
            // as the auto-sized part values are above.
            if (!Owner.UseLayoutRounding)
            {
                return panelDesiredSize;
            }
            else
            {
                return RoundLayoutSize(panelDesiredSize);
            }
        }

        /// <summary>
        /// Invoked when arranging the parent <see cref="MainLayoutPanel"/>.
        /// </summary>
        /// <param name="finalSize">Final size of the panel.</param>
        /// <returns>Final size of the panel.</returns>
        public override Size ArrangeOverride(Size finalSize)
        {
            // Every tagged child is made visible before placement, and HideForeignParts runs only
            // after all parts are arranged.
            EnableVerticalParts();

            // Horizontal offset; after the left column loop it is the x at which the right column
            // starts.
            double position = 0d;
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(LeftColumnParts))
            {
                var layoutPart = GetVerticalLayoutPartType(layoutPartDefinition);
                var element = FindFrameworkElement(layoutPart);

                element.Arrange(new Rect(position, 0, layoutPartDefinition.Width, layoutPartDefinition.Height));
                // An ExpandedOverlay element is arranged at full width but advances position only
                // by MinWidth and is raised to ZIndex 1, so it overlaps what follows; with Width
                // 240 and MinWidth 48, the next part starts at x 48 while the account items still
                // span 0 to 240.
                if (GetDisplayMode(element) != DisplayMode.ExpandedOverlay)
                {
                    position += layoutPartDefinition.Width;
                }
                else
                {
                    position += layoutPartDefinition.MinWidth;
                    element.SetValue(Panel.ZIndexProperty, 1);
                }
            }

            // Right column parts are stacked from the top in RightColumnParts order, all at the
            // same x, each using its definition's width and height.
            double top = 0d;
            foreach (var layoutPartDefinition in GetLayoutPartDefinition(RightColumnParts))
            {
                var layoutPart = GetVerticalLayoutPartType(layoutPartDefinition);
                var element = FindFrameworkElement(layoutPart);

                element.Arrange(new Rect(position, top, layoutPartDefinition.Width, layoutPartDefinition.Height));
                top += layoutPartDefinition.Height;
            }

            HideForeignParts();

            return finalSize;
        }

        /// <summary>
        /// Tagged parts that are outside the layout while the reading panel is hidden are made
        /// visible here too.
        /// </summary>
        private void EnableVerticalParts()
        {
            foreach (var child in Owner.Children.OfType<UIElement>())
            {
                var id = GetVerticalLayoutPartType(child);
                if (id != VerticalLayoutPartType.None)
                {
                    child.Visibility = Visibility.Visible;
                }
            }
        }

        /// <inheritdoc />
        protected override bool IsElementFromLayout(UIElement element)
        {
            // With the reading panel hidden, the mail viewer and its thumb count as outside the
            // layout along with untagged elements; otherwise every tagged element belongs to it.
            var part = GetVerticalLayoutPartType(element);
            return ShowMailViewer
                ? part != VerticalLayoutPartType.None
                : part switch
                {
                    VerticalLayoutPartType.None => false,
                    VerticalLayoutPartType.MailViewer => false,
                    VerticalLayoutPartType.VerticalThumb => false,
                    _ => true,
                };
        }

        /// <summary>
        /// Mirrors the horizontal advance in ArrangeOverride, so an ExpandedOverlay part adds only
        /// its MinWidth; account items 200 (not overlay), thumb 5 and a right column of 700 total
        /// 905.
        /// </summary>
        private double CalculateTotalWidth()
        {
            double result = 0d;

            foreach (var part in GetLayoutPartDefinition(LeftColumnParts))
            {
                var vlpt = GetVerticalLayoutPartType(part);
                if (GetDisplayMode(FindFrameworkElement(vlpt)) == DisplayMode.ExpandedOverlay)
                {
                    result += part.MinWidth;
                }
                else
                {
                    result += part.Width;
                }
            }

            result += rightColumnWidth;

            return result;
        }

        /// <summary>
        /// Order in which right column heights absorb a change: the mail viewer first when shown,
        /// then the mail list; Banderol and the vertical thumb are never resized by fitting.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetRightColumnDefinitionsSortedByShrinkPriority()
        {
            if (ShowMailViewer)
            {
                yield return LayoutPartDefinitionsMap[VerticalLayoutPartType.MailViewer];
            }

            yield return LayoutPartDefinitionsMap[VerticalLayoutPartType.MailListView];
        }

        /// <summary>
        /// The right column parts share one width, so its minimum is the largest MinWidth among
        /// them; Banderol 0, mail list 300 and mail viewer 400 give 400, and since at least two
        /// parts are always listed, negative infinity is never returned.
        /// </summary>
        private double GetRightColumnWidthMinValue()
        {
            double rightColumnWidthMinValue = double.NegativeInfinity;
            foreach (var part in GetLayoutPartDefinition(RightColumnParts))
            {
                rightColumnWidthMinValue = System.Math.Max(rightColumnWidthMinValue, part.MinWidth);
            }

            return rightColumnWidthMinValue;
        }

        /// <summary>
        /// One width shared by every right column part; it is changed by drags, account snapping
        /// and fitting, and copied into the definitions by UpdateRightColumnPartWidth.
        /// </summary>
        private double rightColumnWidth = 0;

        /// <summary>
        /// Fills the gap between the container width and the current total. The right column takes
        /// the gap first, within its minimum. Any remainder goes to the account items through the
        /// base ApplyDelta. For example, a container of 800 with a total of 905 gives a delta of
        /// -105, so the right column moves from 700 toward 595 as far as its minimum allows.
        /// </summary>
        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            // With unbounded width nothing is fitted, and the part widths are not refreshed from
            // rightColumnWidth either.
            if (double.IsPositiveInfinity(containerWidth))
            {
                return;
            }

            double totalWidth = CalculateTotalWidth();

            if (!totalWidth.AreClose(containerWidth))
            {
                double delta = containerWidth - totalWidth;
                var rightColumnWidthMinValue = GetRightColumnWidthMinValue();

                var boundaryValue = new BoundaryValue
                { Value = rightColumnWidth, MinValue = rightColumnWidthMinValue };

                // try to adapt right column only width
                rightColumnWidth = ApplyDelta(
                    boundaryValue,
                    delta);

                // Recomputed because the right column's minimum may have kept it from absorbing
                // the whole delta.
                totalWidth = CalculateTotalWidth();
                if (!totalWidth.AreClose(containerWidth))
                {
                    delta = containerWidth - totalWidth;

                    // try to adapt account width if still needed
                    ApplyDelta(
                        LayoutPartDefinitionsMap[VerticalLayoutPartType.AccountItems],
                        Orientation.Horizontal,
                        delta);
                }
            }

            // update all column parts
            UpdateRightColumnPartWidth(rightColumnWidth);
        }

        private void UpdateRightColumnPartWidth(double value)
        {
            foreach (var part in GetLayoutPartDefinition(RightColumnParts))
            {
                part.Width = value;
            }
        }

        private double CalculateRightColumnTotalHeight()
        {
            double totalHeight = 0d;

            foreach (var part in GetLayoutPartDefinition(RightColumnParts))
            {
                totalHeight += part.Height;
            }

            return totalHeight;
        }

        /// <summary>
        /// Left column parts get the full container height. The right column parts then absorb the
        /// difference from their summed height in shrink-priority order, and the loop stops once
        /// the sum matches. For example, a container of 900 holding Banderol 40, list 400, thumb 5
        /// and viewer 300 gives a delta of 155, which goes to the viewer first.
        /// </summary>
        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            if (double.IsPositiveInfinity(containerHeight))
            {
                return;
            }

            // A container height close to 36 returns here and leaves every part height unchanged.
            if (containerHeight.AreClose(36))
            {
                return;
            }

            // all left column parts should be of the same height
            foreach (var leftColumnPart in GetLayoutPartDefinition(LeftColumnParts))
            {
                leftColumnPart.Height = containerHeight;
            }

            // then apply delta for right column
            double totalHeight = CalculateRightColumnTotalHeight();
            if (totalHeight.AreClose(containerHeight))
            {
                // nothing to change in right column
                return;
            }

            // The delta is recomputed from the current total on each iteration, so a part only
            // receives what earlier parts could not absorb within their MinHeight and MaxHeight.
            foreach (var rightColumnPart in GetRightColumnDefinitionsSortedByShrinkPriority())
            {
                // try to adapt right column only height
                double delta = containerHeight - totalHeight;
                rightColumnPart.Height = ApplyDelta(
                    new BoundaryValue
                    {
                        MinValue = rightColumnPart.MinHeight,
                        MaxValue = rightColumnPart.MaxHeight,
                        Value = rightColumnPart.Height
                    },
                    delta);

                totalHeight = CalculateRightColumnTotalHeight();
                if (totalHeight.AreClose(containerHeight))
                {
                    // no need to apply height changes to other parts
                    break;
                }
            }
        }

        /// <summary>
        /// Runs once per measure before the elements are measured, and again after any auto-sized
        /// part reports a changed size.
        /// </summary>
        private void AdjustLayoutPartsToFit(Size availableSize)
        {
            AdjustLayoutPartWidthsToFit(availableSize.Width);
            AdjustLayoutPartHeightsToFit(availableSize.Height);
        }
    }
}
