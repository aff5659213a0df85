/*
 * Lays out a MainLayoutPanel's children as side-by-side parts: an account items column, an items
 * list, an item viewer, two splitter thumbs and a banderol strip. Each part's size lives in a
 * LayoutPartDefinition, found through the attached part-type property. Dragging a thumb only
 * records its horizontal change and invalidates measure. MeasureOverride then applies that change,
 * enforces the account column's compact/expanded bands, fits widths and heights to the available
 * size and measures each element. ArrangeOverride places the parts from these sizes and collapses
 * children tagged for a different layout type. Untagged children and children tagged with this
 * instance's layout type count as its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Interfaces;
using QuareFen;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    /// <summary>
    /// Fixed width-and-height strategy for the owner panel; the panel is expected to forward its
    /// measure and arrange passes to MeasureOverride and ArrangeOverride.
    /// </summary>
    public class HorizontalLayout : LayoutBase
    {
        /// <summary>
        /// The registered name matches the accessor name, so any XAML or lookup by name uses
        /// HorizontalLayoutType.
        /// </summary>
        public static readonly DependencyProperty HorizontalLayoutTypeProperty = DependencyProperty.RegisterAttached(nameof(HorizontalLayoutType), typeof(HorizontalLayoutType), typeof(HorizontalLayout), new PropertyMetadata(HorizontalLayoutType.None));

        /// <summary>
        /// Tags both UI elements and LayoutPartDefinition objects with the part they represent; the
        /// default None marks something that is not a part of this layout.
        /// </summary>
        public static readonly DependencyProperty HorizontalLayoutPartTypeProperty = DependencyProperty.RegisterAttached(nameof(HorizontalLayoutPartType), typeof(HorizontalLayoutPartType), typeof(HorizontalLayout), new PropertyMetadata(HorizontalLayoutPartType.None));

        /// <summary>
        /// Elements tagged with a different HorizontalLayoutType are skipped by lookups and
        /// collapsed after arrange.
        /// </summary>
        private readonly HorizontalLayoutType horizontalLayoutType;

        /// <summary>
        /// Keyed by part type, so Add throws on a second definition with the same part type. Later
        /// code indexes AccountItems, ItemViewer, ItemsListView, RightThumb and Banderol directly,
        /// so those keys must all be present.
        /// </summary>
        protected Dictionary<HorizontalLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap = new Dictionary<HorizontalLayoutPartType, LayoutPartDefinition>();

        /// <summary>
        /// Precondition: the panel must already contain a Thumb tagged LeftThumb and one tagged
        /// RightThumb, or First throws; the thumb lookup does not check the layout type.
        /// </summary>
        public HorizontalLayout(MainLayoutPanel panel, IEnumerable<LayoutPartDefinition> layoutPartDefinitions, HorizontalLayoutType horizontalLayoutType)
        {
            foreach (var lpd in layoutPartDefinitions)
            {
                this.LayoutPartDefinitionsMap.Add(GetHorizontalLayoutPartType(lpd), lpd);
            }

            this.horizontalLayoutType = horizontalLayoutType;
            this.Owner = panel;
            
            var rightThumb = this.Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.RightThumb);
            var leftThumb = this.Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.LeftThumb);
            
            // The weak event manager keeps the thumbs from holding strong references to this
            // layout, so the panel can replace it without explicitly unhooking it.
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(rightThumb, nameof(Thumb.DragDelta), this.Thumb_DragDelta);
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(leftThumb, nameof(Thumb.DragDelta), this.Thumb_DragDelta);
            // Both splitters raise resizing started and completed.
            WeakEventManager<Thumb, DragCompletedEventArgs>.AddHandler(leftThumb, nameof(Thumb.DragCompleted), this.Thumb_DragCompleted);
            WeakEventManager<Thumb, DragStartedEventArgs>.AddHandler(leftThumb, nameof(Thumb.DragStarted), this.Thumb_DragStarted);
            WeakEventManager<Thumb, DragCompletedEventArgs>.AddHandler(rightThumb, nameof(Thumb.DragCompleted), this.Thumb_DragCompleted);
            WeakEventManager<Thumb, DragStartedEventArgs>.AddHandler(rightThumb, nameof(Thumb.DragStarted), this.Thumb_DragStarted);
        }

        /// <summary>
        /// Does nothing when the owner panel does not implement IResizableLayout.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (this.Owner is IResizableLayout resizableLayout)
            {
                resizableLayout.RaiseResizingStarted();
            }
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.Owner is IResizableLayout resizableLayout)
            {
                resizableLayout.RaiseResizingCompleted();
            }
        }

        public static void SetHorizontalLayoutType(DependencyObject element, HorizontalLayoutType value)
        {
            element.SetValue(HorizontalLayoutTypeProperty, value);
        }

        public static HorizontalLayoutType GetHorizontalLayoutType(DependencyObject element)
        {
            return (HorizontalLayoutType)element.GetValue(HorizontalLayoutTypeProperty);
        }

        public static void SetHorizontalLayoutPartType(DependencyObject element, HorizontalLayoutPartType value)
        {
            element.SetValue(HorizontalLayoutPartTypeProperty, value);
        }

        /// <summary>
        /// Also used on LayoutPartDefinition instances, which is how a definition finds its
        /// matching element.
        /// </summary>
        public static HorizontalLayoutPartType GetHorizontalLayoutPartType(DependencyObject element)
        {
            return (HorizontalLayoutPartType)element.GetValue(HorizontalLayoutPartTypeProperty);
        }

        /// <summary>
        /// Stores the raw horizontal change on the thumb instead of resizing here; ApplyThumbDeltas
        /// reads and clears it during the next measure pass.
        /// </summary>
        public void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the account column out of the band between MaxCompactWidth and MinExpandedWidth;
        /// the item viewer absorbs every change so the total is unchanged. Example with MinWidth
        /// 48, MaxCompactWidth 100 and MinExpandedWidth 200: width 150 grows to 200 (viewer −50)
        /// and switches to Expanded; width 80 snaps to 48 (viewer +32) and switches to Compact;
        /// width 250 only forces Expanded.
        /// </summary>
        private void EnsureAccountItemsMinExpandedWidth()
        {
            var accountItemsPartDefinition = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems];
            var itemViewerPartDefinition = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemViewer];
            var accountPartPanel = this.FindFrameworkElement(HorizontalLayoutPartType.AccountItems);

            if (DoubleUtil.LessThan(accountItemsPartDefinition.Width, accountItemsPartDefinition.MinExpandedWidth))
            {
                if (DoubleUtil.GreaterThan(accountItemsPartDefinition.Width, accountItemsPartDefinition.MaxCompactWidth))
                {
                    double delta = accountItemsPartDefinition.MinExpandedWidth - accountItemsPartDefinition.Width;
                    accountItemsPartDefinition.Width += delta;
                    itemViewerPartDefinition.Width -= delta;

                    if (CompactControlProperties.GetDisplayMode(accountPartPanel) == DisplayMode.Compact)
                    {
                        CompactControlProperties.SetDisplayMode(accountPartPanel, DisplayMode.Expanded);
                    }
                }
                else
                {
                    // Here delta is negative or zero, so the account column shrinks to MinWidth
                    // and the item viewer gains the freed width.
                    var delta = accountItemsPartDefinition.MinWidth - accountItemsPartDefinition.Width;
                    accountItemsPartDefinition.Width += delta;
                    itemViewerPartDefinition.Width -= delta;
                    CompactControlProperties.SetDisplayMode(accountPartPanel, DisplayMode.Compact);
                }
            }
            else
            {
                if (CompactControlProperties.GetDisplayMode(accountPartPanel) == DisplayMode.Compact)
                {
                    CompactControlProperties.SetDisplayMode(accountPartPanel, DisplayMode.Expanded);
                }
            }
        }

        /// <summary>
        /// Only one thumb's pending delta is applied per pass, and the left thumb wins. When both
        /// are set, the right thumb's delta stays stored and is applied on a later measure.
        /// </summary>
        private void ApplyThumbDeltas()
        {
            var thumbAccountWidth = this.Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.LeftThumb);
            var thumbRightItemsWidth = this.Owner.Children.OfType<Thumb>().First(t => GetHorizontalLayoutPartType(t) == HorizontalLayoutPartType.RightThumb);

            var thumbAccountWidthDragDelta = GetThumbDragDelta(thumbAccountWidth);
            var thumbRightItemsWidthDragDelta = GetThumbDragDelta(thumbRightItemsWidth);

            if (!DoubleUtil.IsZero(thumbAccountWidthDragDelta))
            {
                var lPartDef = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems];
                var rPartDef = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemViewer];
                // The left splitter trades width between the account column and the item viewer,
                // not the items list.
                this.ApplyThumbDelta(thumbAccountWidthDragDelta, LayoutBase.Orientation.Horizontal, lPartDef, rPartDef);
                // Clearing the stored delta keeps the same drag change from being applied again on
                // the next measure.
                SetThumbDragDelta(thumbAccountWidth, 0);
            }
            else if (!DoubleUtil.IsZero(thumbRightItemsWidthDragDelta))
            {
                var lPartDef = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemsListView];
                var rPartDef = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemViewer];
                this.ApplyThumbDelta(thumbRightItemsWidthDragDelta, LayoutBase.Orientation.Horizontal, lPartDef, rPartDef);
                SetThumbDragDelta(thumbRightItemsWidth, 0);
            }
        }
        
        /// <summary>
        /// Returns the first matching child or null. The measure and arrange loops use the result
        /// without a null check, so every definition in the map needs a matching element.
        /// </summary>
        private FrameworkElement FindFrameworkElement(HorizontalLayoutPartType layoutPart)
        {
            foreach (var fe in this.Owner.Children.OfType<FrameworkElement>())
            {
                if (GetHorizontalLayoutPartType(fe) == layoutPart && IsFromCurrentHorizontalLayoutType(fe))
                {
                    return fe;
                }
            }

            return null;
        }

        /// <summary>
        /// Untagged elements (None) count as belonging to every horizontal layout type.
        /// </summary>
        private bool IsFromCurrentHorizontalLayoutType(DependencyObject element)
        {
            var ht = GetHorizontalLayoutType(element);
            if (ht == HorizontalLayoutType.None || ht == horizontalLayoutType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Untagged elements and part types with no definition both yield false with a null
        /// definition.
        /// </summary>
        public override bool TryGetLayoutPartDefinitionFromElement(DependencyObject element, out LayoutPartDefinition partDefinition)
        {
            partDefinition = null;
            bool result = false;
            var hlpt = GetHorizontalLayoutPartType(element);
            if (hlpt != HorizontalLayoutPartType.None)
            {
                result = this.LayoutPartDefinitionsMap.TryGetValue(hlpt, out partDefinition);
            }

            return result;
        }
        
        protected override bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition, out FrameworkElement frameworkElement)
        {
            frameworkElement = null;
            var result = false;
            // Reads the part type attached to the definition object itself, then looks for the
            // element carrying the same tag.
            var hlpt = GetHorizontalLayoutPartType(partDefinition);
            if (hlpt != HorizontalLayoutPartType.None)
            {
                frameworkElement = this.FindFrameworkElement(hlpt);
                result = frameworkElement != null;
            }

            return result;
        }

        /// <summary>
        /// Order matters here. DPI is refreshed first because rounding reads DpiInfo. Drag deltas
        /// are applied before the min-expanded check, so a drag that lands the account column in
        /// the forbidden band snaps at once, and both come before fitting to the available size.
        /// </summary>
        public override Size MeasureOverride(Size availableSize)
        {
            this.UpdateDpi();

            var desiredWidth = 0d;
            var desiredHeight = 0d;

            this.ApplyThumbDeltas();

            this.EnsureAccountItemsMinExpandedWidth();
            this.AdjustLayoutPartsToFit(availableSize);

            bool sizeApplyRequired = false;
            foreach (var parDef in this.LayoutPartDefinitionsMap.Values)
            {
                HorizontalLayoutPartType panelPart = GetHorizontalLayoutPartType(parDef);
                FrameworkElement element = this.FindFrameworkElement(panelPart);
                // Auto dimensions are measured without a limit so the element reports its natural
                // size, which then becomes the definition's size.
                Size constraint = new Size(parDef.AutoWidth ? Double.PositiveInfinity : parDef.Width,
                    parDef.AutoHeight ? Double.PositiveInfinity : parDef.Height);

                element.Measure(constraint);

                if (parDef.AutoWidth)
                {
                    // The last desired width is cached on the definition, so Width is rewritten
                    // and a refit triggered only when the element's natural width actually
                    // changes.
                    if (!DoubleUtil.AreClose(GetDesiredSizeCache(parDef).Width, element.DesiredSize.Width))
                    {
                        SetDesiredSizeCache(parDef, new Size(element.DesiredSize.Width, GetDesiredSizeCache(parDef).Height));
                        parDef.Width = RoundLayoutValue(element.DesiredSize.Width);
                        sizeApplyRequired = true;
                    }
                }
                if(parDef.AutoHeight)
                {
                    if (!DoubleUtil.AreClose(GetDesiredSizeCache(parDef).Height, element.DesiredSize.Height))
                    {
                        SetDesiredSizeCache(parDef, new Size(GetDesiredSizeCache(parDef).Width, element.DesiredSize.Height));
                        parDef.Height = RoundLayoutValue(element.DesiredSize.Height);
                        sizeApplyRequired = true;
                    }
                }
                // Once any auto part has changed, the flag stays set and every remaining iteration
                // refits the parts, so later elements are measured against the corrected sizes.
                if (sizeApplyRequired)
                {
                    this.AdjustLayoutPartsToFit(availableSize);
                }
            }

            Size desired = new Size();

            // A finite available size is claimed in full; only an infinite one falls back to the
            // local desired values, initialised to 0.
            desired.Width = double.IsPositiveInfinity(availableSize.Width) ? desiredWidth : availableSize.Width;
            desired.Height = double.IsPositiveInfinity(availableSize.Height) ? desiredHeight : availableSize.Height;
            
            return Owner.UseLayoutRounding ? RoundLayoutSize(desired) : desired;
        }

        /// <summary>
        /// Visibility is reset before placing parts, so parts collapsed by an earlier pass come
        /// back; children that do not belong to this layout are collapsed afterwards.
        /// </summary>
        public override Size ArrangeOverride(Size finalSize)
        {
            this.EnableHorizontalParts();
            var x = 0d;
            var y = 0d;

            // Parts are placed in the map's enumeration order, and x and y accumulate along the
            // way, so that order sets where each part lands.
            foreach (var parDef in this.LayoutPartDefinitionsMap.Values)
            {
                var panelPart = GetHorizontalLayoutPartType(parDef);
                var element = this.FindFrameworkElement(panelPart);
                element.Arrange(new Rect(x, y, parDef.Width, parDef.Height));

                // The banderol advances y and leaves x alone, so the parts after it sit directly
                // below it. Their heights are reduced by its height in
                // AdjustLayoutPartHeightsToFit.
                if (panelPart == HorizontalLayoutPartType.Banderol)
                {
                    y += parDef.Height;
                }
                else
                {
                    if (CompactControlProperties.GetDisplayMode(element) != DisplayMode.MultiCompact)
                    {
                        x += parDef.Width;
                    }
                    else
                    {
                        // A MultiCompact part reserves only MinWidth but is arranged at its full
                        // Width on top (ZIndex 1). Example: MinWidth 48 and Width 200 put the next
                        // part 48 to the right, overlapped by this one.
                        x += parDef.MinWidth;
                        element.SetValue(Panel.ZIndexProperty, 1);
                    }
                }
            }

            this.HideForeignParts();
            return finalSize;
        }
        
        /// <summary>
        /// Makes every tagged child of this layout visible again, undoing an earlier
        /// HideForeignParts.
        /// </summary>
        private void EnableHorizontalParts()
        {
            foreach (var pel in this.Owner.Children.OfType<UIElement>())
            {
                if (GetHorizontalLayoutPartType(pel) != HorizontalLayoutPartType.None
                    && this.IsElementFromLayout(pel))
                {
                    pel.Visibility = Visibility.Visible;
                }
            }
        }
        
        protected override bool IsElementFromLayout(UIElement element)
        {
            if (GetHorizontalLayoutPartType(element) != HorizontalLayoutPartType.None && this.IsFromCurrentHorizontalLayoutType(element))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors the x advance in ArrangeOverride: MultiCompact parts count only MinWidth, and
        /// the banderol is left out because it spans parts that are already counted.
        /// </summary>
        private double CalculateTotalWidth()
        {
            double totalWidth = 0;
            foreach (var data in this.LayoutPartDefinitionsMap.Values)
            {
                HorizontalLayoutPartType part = GetHorizontalLayoutPartType(data);
                if (CompactControlProperties.GetDisplayMode(FindFrameworkElement(part)) == DisplayMode.MultiCompact)
                {
                    totalWidth += data.MinWidth;
                }
                else if (part != HorizontalLayoutPartType.Banderol)
                {
                    totalWidth += data.Width;
                }
            }

            return totalWidth;
        }

        /// <summary>
        /// The expand and shrink orders are identical: the item viewer takes the first share of any
        /// difference, then the account column, then the items list.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByExpandPriority()
        {
            return new List<LayoutPartDefinition>()
            {
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemViewer],
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems],
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemsListView],
            };
        }

        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByShrinkPriority()
        {
            return new List<LayoutPartDefinition>()
            {
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemViewer],
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.AccountItems],
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemsListView],
            };
        }

        /// <summary>
        /// Widths are fitted before heights; the height step reads only the banderol height, not
        /// any width.
        /// </summary>
        private void AdjustLayoutPartsToFit(Size containerSize)
        {
            this.AdjustLayoutPartWidthsToFit(containerSize.Width);
            this.AdjustLayoutPartHeightsToFit(containerSize.Height);
        }

        /// <summary>
        /// Infinite height leaves all heights unchanged. The banderol's own height is never set
        /// here and acts as a fixed offset. Example: container 800 and banderol 40 give the list,
        /// right thumb and viewer 760, and the account column and left thumb 800.
        /// </summary>
        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            if (!double.IsPositiveInfinity(containerHeight))
            {
                foreach (var data in this.LayoutPartDefinitionsMap.Values)
                {
                    var part = GetHorizontalLayoutPartType(data);
                    switch (part)
                    {
                        case HorizontalLayoutPartType.AccountItems:
                        case HorizontalLayoutPartType.LeftThumb:
                            data.Height = containerHeight;
                            break;
                        case HorizontalLayoutPartType.ItemsListView:
                        case HorizontalLayoutPartType.RightThumb:
                        case HorizontalLayoutPartType.ItemViewer:
                            data.Height = containerHeight - this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.Banderol].Height;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the remaining difference down the priority list, each part clamped by ApplyDelta,
        /// and recomputes the total after every step. Example: total 1100 in a 1000-wide container
        /// sends −100 to the viewer; if its minimum stops it at −60, the account column is offered
        /// −40.
        /// </summary>
        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            if (!double.IsPositiveInfinity(containerWidth))
            {
                var totalWidth = this.CalculateTotalWidth();

                // same width => don't change anymore
                if (!DoubleUtil.AreClose(totalWidth, containerWidth))
                {
                    var sortedUsageData = DoubleUtil.LessThan(totalWidth, containerWidth) ? this.GetLayoutPartDataSortedByExpandPriority() : this.GetLayoutPartDataSortedByShrinkPriority();

                    foreach (var data in sortedUsageData)
                    {
                        // The delta is recomputed from the current total each time, so a later
                        // part receives only what the earlier ones could not absorb.
                        var delta = containerWidth - totalWidth;
                        this.ApplyDelta(data, LayoutBase.Orientation.Horizontal, delta);

                        totalWidth = this.CalculateTotalWidth();

                        // no more free space
                        if (DoubleUtil.AreClose(totalWidth, containerWidth))
                        {
                            break;
                        }
                    }
                }

                // The banderol's width follows the three parts it sits above; it is recomputed
                // only when the container width is finite.
                var banderolWidth = this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemsListView].Width
                                    + this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.RightThumb].Width
                                    + this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.ItemViewer].Width;
                this.LayoutPartDefinitionsMap[HorizontalLayoutPartType.Banderol].Width = banderolWidth;
            }
        }
    }
}
