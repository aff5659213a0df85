/*
 * Sizes and places the calendar parts of a MainLayoutPanel: an account list, a sizing thumb, a
 * banderol strip and the calendar events, each child tagged with an attached part type. The
 * constructor maps each part definition by its tag and listens weakly to the thumb's drags. A drag
 * stores its horizontal change on the thumb and invalidates measure. MeasureOverride then folds
 * that change into the widths, enforces the account list's width rules, fits widths and heights to
 * the available size and measures each child, refitting when an auto-sized part changes.
 * ArrangeOverride places the parts from the stored sizes, with the banderol pushing later parts
 * down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Framework.Wpf;
using QuareFen.Wpf.Windows.FrameworkFork;

namespace OfficeSuite.Organizer.App.Controls.MainLayout
{
    public class CalendarLayout : LayoutBase
    {
        /// <summary>
        /// Part geometry keyed by part type; every method reads and writes sizes here, and the
        /// children are found again by the same tag.
        /// </summary>
        protected Dictionary<CalendarLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap
            = new Dictionary<CalendarLayoutPartType, LayoutPartDefinition>();

        /// <summary>
        /// Identifies the CalendarLayoutPartType attached dependency property for a part.
        /// </summary>
        public static readonly DependencyProperty CalendarLayoutPartTypeProperty = DependencyProperty.RegisterAttached("CalendarLayoutPartType", typeof(CalendarLayoutPartType), typeof(HorizontalLayout), new PropertyMetadata(CalendarLayoutPartType.None));

        public CalendarLayout(MainLayoutPanel panel, IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
        {
            foreach (var partDefinition in layoutPartDefinitions)
            {
                // The key is the tag read from the definition itself, so two definitions with the
                // same type make Add throw.
                LayoutPartDefinitionsMap.Add(CalendarLayout.GetCalendarLayoutPartType(partDefinition), partDefinition);
            }

            Owner = panel;

            // First throws if no child Thumb is tagged as the Thumb part, so the panel must
            // already hold it when the layout is built.
            var sizableThumb = Owner.Children.OfType<Thumb>().First(t => GetCalendarLayoutPartType(t) == CalendarLayoutPartType.Thumb);
            // A weak subscription, so the thumb holding this handler does not keep the layout
            // alive.
            WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(sizableThumb, nameof(Thumb.DragDelta), Thumb_DragDelta);
        }

        public static void SetCalendarLayoutPartType(DependencyObject element, CalendarLayoutPartType value)
        {
            element.SetValue(CalendarLayoutPartTypeProperty, value);
        }

        public static CalendarLayoutPartType GetCalendarLayoutPartType(DependencyObject element)
        {
            return (CalendarLayoutPartType) element.GetValue(CalendarLayoutPartTypeProperty);
        }

        /// <summary>
        /// Only records the drag on the thumb; widths change later, when the invalidated measure
        /// runs ApplyThumbDeltas.
        /// </summary>
        public void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            SetThumbDragDelta(sender as Thumb, e.HorizontalChange);
            Owner.InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the account list either at least MinExpandedWidth or collapsed at MinWidth, moving
        /// any change onto the events part so the sum stays the same. Example with MinExpandedWidth
        /// 200, MaxCompactWidth 80, MinWidth 48: width 150 becomes 200 and events lose 50; width 60
        /// becomes 48, events gain 12 and the list collapses.
        /// </summary>
        private void EnsureAccountItemsMinExpandedWidth()
        {
            var accountsItemsControlPartDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems];
            var calendarEventsControlPartDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents];
            var accountsItemsControl = FindFrameworkElement(CalendarLayoutPartType.AccountItems);

            if (DoubleUtil.LessThan(accountsItemsControlPartDefinition.Width,
                    accountsItemsControlPartDefinition.MinExpandedWidth))
            {
                // A width exactly at MaxCompactWidth falls to the collapsing branch.
                if (DoubleUtil.GreaterThan(accountsItemsControlPartDefinition.Width,
                        accountsItemsControlPartDefinition.MaxCompactWidth))
                {
                    var difference = accountsItemsControlPartDefinition.MinExpandedWidth -
                                     accountsItemsControlPartDefinition.Width;
                    accountsItemsControlPartDefinition.Width += difference;
                    calendarEventsControlPartDefinition.Width -= difference;

                    // Widening out of the collapse range restores a collapsed list to Unset.
                    if (CompactControlProperties.GetDisplayMode(accountsItemsControl) == DisplayMode.Collapsed)
                    {
                        CompactControlProperties.SetDisplayMode(accountsItemsControl, DisplayMode.Unset);
                    }
                }
                else
                {
                    // Here the difference is usually negative, shrinking the list to MinWidth.
                    var difference = accountsItemsControlPartDefinition.MinWidth -
                                     accountsItemsControlPartDefinition.Width;
                    accountsItemsControlPartDefinition.Width += difference;
                    calendarEventsControlPartDefinition.Width -= difference;

                    CompactControlProperties.SetDisplayMode(accountsItemsControl, DisplayMode.Collapsed);
                }
            }
            else if (CompactControlProperties.GetDisplayMode(accountsItemsControl) == DisplayMode.Collapsed)
            {
                CompactControlProperties.SetDisplayMode(accountsItemsControl, DisplayMode.Unset);
            }
        }

        private void ApplyThumbDeltas()
        {
            var sizableThumb = Owner.Children.OfType<Thumb>().First(t => GetCalendarLayoutPartType(t) == CalendarLayoutPartType.Thumb);
            // The drag change accumulated since the last measure pass.
            var delta = LayoutBase.GetThumbDragDelta(sizableThumb);
            if (!DoubleUtil.IsZero(delta))
            {
                var folderItemsControlPartDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems];
                var emailsControlPartDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents];
                // The account list and events part sit on either side of the thumb, so
                // ApplyThumbDelta trades the drag between them.
                ApplyThumbDelta(delta, Orientation.Horizontal, folderItemsControlPartDefinition,
                    emailsControlPartDefinition);
                // Resetting to zero keeps the next measure pass from applying the same drag again.
                LayoutBase.SetThumbDragDelta(sizableThumb, 0d);
            }
        }

        /// <summary>
        /// Returns the first child with the given tag, or null when none matches.
        /// </summary>
        private FrameworkElement FindFrameworkElement(CalendarLayoutPartType layoutPart)
        {
            return Owner.Children.OfType<FrameworkElement>().FirstOrDefault(x =>
                CalendarLayout.GetCalendarLayoutPartType(x) == layoutPart);
        }

        /// <summary>
        /// Returns false for untagged elements (type None) and for tags with no mapped definition.
        /// </summary>
        public override bool TryGetLayoutPartDefinitionFromElement(DependencyObject element,
            out LayoutPartDefinition partDefinition)
        {
            partDefinition = null;
            var ret = false;
            var type = GetCalendarLayoutPartType(element);
            if (type != CalendarLayoutPartType.None)
                ret = LayoutPartDefinitionsMap.TryGetValue(type, out partDefinition);

            return ret;
        }

        /// <summary>
        /// Succeeds only when the definition is tagged and a child with the same tag exists.
        /// </summary>
        protected override bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition, out FrameworkElement frameworkElement)
        {
            frameworkElement = null;
            var ret = false;
            var type = GetCalendarLayoutPartType(partDefinition);
            if (type != CalendarLayoutPartType.None)
            {
                frameworkElement = FindFrameworkElement(type);
                ret = frameworkElement != null;
            }
            return ret;
        }

        public override Size MeasureOverride(Size availableSize)
        {
            UpdateDpi();
            // These stay 0, so for an unbounded dimension the reported size in it is 0.
            double fixedWidth = 0;
            double fixedHeight = 0;

            // Order matters: the pending drag changes widths first, then the account width rules
            // act on the result, then everything is fitted to the container.
            ApplyThumbDeltas();
            EnsureAccountItemsMinExpandedWidth();
            AdjustLayoutPartsToFit(availableSize);

            var rePass = false;
            // Each mapped part type is expected to have a tagged child, since the element found
            // below is measured directly.
            foreach (var partData in LayoutPartDefinitionsMap.Values)
            {
                var type = CalendarLayout.GetCalendarLayoutPartType(partData);
                var frameworkElement = FindFrameworkElement(type);

                // Auto-sized dimensions are measured unbounded so the child reports its natural
                // size.
                var constraint = new Size(
                    partData.AutoWidth ? double.PositiveInfinity : partData.Width,
                    partData.AutoHeight ? double.PositiveInfinity : partData.Height);
                frameworkElement.Measure(constraint);

                if (partData.AutoWidth)
                {
                    // The cache holds the last desired size seen; the stored width changes only
                    // when the child's wish actually moves, which avoids refitting on every pass.
                    if (!DoubleUtil.AreClose(GetDesiredSizeCache(partData).Width, frameworkElement.DesiredSize.Width))
                    {
                        SetDesiredSizeCache(partData,
                            new Size(frameworkElement.DesiredSize.Width, GetDesiredSizeCache(partData).Height));
                        // Rounded so the width follows the panel's DPI-aware layout rounding.
                        partData.Width = RoundLayoutValue(frameworkElement.DesiredSize.Width);
                        rePass = true;
                    }
                }

                if (partData.AutoHeight)
                {
                    if (!DoubleUtil.AreClose(GetDesiredSizeCache(partData).Height, frameworkElement.DesiredSize.Height))
                    {
                        SetDesiredSizeCache(partData,
                            new Size(GetDesiredSizeCache(partData).Width, frameworkElement.DesiredSize.Height));
                        partData.Height = RoundLayoutValue(frameworkElement.DesiredSize.Height);
                        rePass = true;
                    }
                }

                // Once set, rePass stays true, so every later part in the loop also triggers
                // another fit.
                if (rePass)
                {
                    AdjustLayoutPartsToFit(availableSize);
                }
            }

            var size = new Size();
            // A bounded size is claimed in full; the parts were already fitted to it.
            size.Width = double.IsPositiveInfinity(availableSize.Width) ? fixedWidth : availableSize.Width;
            size.Height = double.IsPositiveInfinity(availableSize.Height) ? fixedHeight : availableSize.Height;

            if (!Owner.UseLayoutRounding)
                return size;

            return RoundLayoutSize(size);
        }

        public override Size ArrangeOverride(Size finalSize)
        {
            // Any tagged part hidden earlier is made visible before being placed again.
            EnableCalendarParts();

            Rect controlRect = new Rect();
            controlRect.X = 0;
            controlRect.Y = 0;

            foreach (var partData in LayoutPartDefinitionsMap.Values)
            {
                CalendarLayoutPartType layoutPart = CalendarLayout.GetCalendarLayoutPartType(partData);
                FrameworkElement frameworkElement = FindFrameworkElement(layoutPart);
                // Placement order is the order in which the map yields its values.
                frameworkElement.Arrange(new Rect(controlRect.X, controlRect.Y, partData.Width, partData.Height));
                // The banderol shares its column with the events part: it moves the next part
                // down, not right.
                if (layoutPart == CalendarLayoutPartType.Banderol)
                {
                    controlRect.Y += partData.Height;
                }
                else
                {
                    // A compact part advances the next part only by MinWidth while keeping its
                    // full width, so it is raised to ZIndex 1 to overlay its neighbour.
                    if (CompactControlProperties.GetDisplayMode(frameworkElement) != DisplayMode.Compact)
                        controlRect.X += partData.Width;
                    else
                    {
                        controlRect.X += partData.MinWidth;
                        frameworkElement.SetValue(Panel.ZIndexProperty, 1);
                    }
                }
            }

            // After the tagged parts are placed, HideForeignParts is called on the panel.
            HideForeignParts();
            return finalSize;
        }

        private void EnableCalendarParts()
        {
            foreach (var item in Owner.Children.OfType<UIElement>())
            {
                if (GetCalendarLayoutPartType(item) != CalendarLayoutPartType.None)
                    item.Visibility = Visibility.Visible;
            }
        }

        protected override bool IsElementFromLayout(UIElement element)
        {
            return CalendarLayout.GetCalendarLayoutPartType(element) != CalendarLayoutPartType.None;
        }

        /// <summary>
        /// Sums the widths that take horizontal space: compact parts count MinWidth, and the
        /// banderol is left out because it stacks above the events part. Example: account 200,
        /// thumb 4, events 800 gives 1004.
        /// </summary>
        private double CalculateTotalWidth()
        {
            var totalWidth = 0d;
            foreach (var partData in LayoutPartDefinitionsMap.Values)
            {
                var layoutPart = GetCalendarLayoutPartType(partData);
                var frameworkElement = FindFrameworkElement(layoutPart);
                if (CompactControlProperties.GetDisplayMode(frameworkElement) == DisplayMode.Compact)
                    totalWidth += partData.MinWidth;
                else if (layoutPart != CalendarLayoutPartType.Banderol)
                    totalWidth += partData.Width;
            }

            return totalWidth;
        }

        /// <summary>
        /// The events part takes width changes first; the account list is only reached if the total
        /// still differs afterwards.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByExpandPriority()
        {
            return new List<LayoutPartDefinition>
            {
                LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents],
                LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems],
            };
        }

        /// <summary>
        /// Same order as for expanding, so the events part also absorbs shrinking first.
        /// </summary>
        private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByShrinkPriority()
        {
            return new List<LayoutPartDefinition>
            {
                LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents],
                LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems],
            };
        }

        private void AdjustLayoutPartsToFit(Size containerSize)
        {
            AdjustLayoutPartWidthsToFit(containerSize.Width);
            AdjustLayoutPartHeightsToFit(containerSize.Height);
        }

        /// <summary>
        /// Account list and thumb span the full height; the events part gets what the banderol
        /// leaves. Example: height 600 with a 40-high banderol gives events 560. The banderol's own
        /// height is not changed.
        /// </summary>
        private void AdjustLayoutPartHeightsToFit(double containerHeight)
        {
            if (!double.IsPositiveInfinity(containerHeight))
            {
                foreach (var partDefinition in LayoutPartDefinitionsMap.Values)
                {
                    var layoutPart = CalendarLayout.GetCalendarLayoutPartType(partDefinition);
                    if (layoutPart == CalendarLayoutPartType.AccountItems || layoutPart == CalendarLayoutPartType.Thumb)
                    {
                        partDefinition.Height = containerHeight;
                    }
                    else if (layoutPart == CalendarLayoutPartType.CalendarEvents)
                    {
                        partDefinition.Height = containerHeight -
                                               LayoutPartDefinitionsMap[CalendarLayoutPartType.Banderol].Height;
                    }
                }
            }
        }

        private void AdjustLayoutPartWidthsToFit(double containerWidth)
        {
            // With unbounded width nothing is fitted and the banderol width is left as is.
            if (!double.IsPositiveInfinity(containerWidth))
            {
                var totalWidth = CalculateTotalWidth();
                if (!DoubleUtil.AreClose(totalWidth, containerWidth))
                {
                    // The surplus or shortfall goes to the parts in priority order.
                    var layoutParts = DoubleUtil.LessThan(totalWidth, containerWidth)
                        ? GetLayoutPartDataSortedByExpandPriority()
                        : GetLayoutPartDataSortedByShrinkPriority();
                    foreach (var partData in layoutParts)
                    {
                        // The delta is recomputed for each part because the previous part may have
                        // absorbed only part of it. Example: container 1000, total 1004 gives -4
                        // for the events part.
                        var delta = containerWidth - totalWidth;
                        ApplyDelta(partData, Orientation.Horizontal, delta);
                        totalWidth = CalculateTotalWidth();
                        if (DoubleUtil.AreClose(totalWidth, containerWidth))
                            break;
                    }
                }

                // The banderol sits above the events part, so it always takes the same width.
                LayoutPartDefinitionsMap[CalendarLayoutPartType.Banderol].Width = LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents].Width;
            }
        }
    }
}
