/*
 * Lays out the calendar parts of a main panel: a top strip (Banderol), account items, a drag thumb
 * and calendar events. Each part is a child element tagged with an attached part type, paired with
 * a LayoutPartDefinition stored under the same type. Measure first applies any pending thumb drag
 * to the account and calendar widths, enforces the account items' compact and expanded width
 * rules, then fits the parts to the available size and measures each element. Arrange then places
 * the parts from those mutated definitions, so a measure pass must run before arrange for the
 * widths to be current.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QuareFen;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Organizer.App.Controls.MainLayout;

public class CalendarLayout : LayoutBase
{
    /// <summary>
    /// Attached tag that links a child element or a definition to a part; the default None marks
    /// anything outside this layout.
    /// </summary>
    public static readonly DependencyProperty CalendarLayoutPartTypeProperty =
        DependencyProperty.RegisterAttached(nameof(CalendarLayoutPartType), typeof(CalendarLayoutPartType),
            typeof(HorizontalLayout), new PropertyMetadata(CalendarLayoutPartType.None));

    /// <summary>
    /// Holds one definition per part type; the constructor's Add throws ArgumentException if two
    /// supplied definitions carry the same type.
    /// </summary>
    protected Dictionary<CalendarLayoutPartType, LayoutPartDefinition> LayoutPartDefinitionsMap = new();

    /// <summary>
    /// The panel must already contain a Thumb tagged Thumb, or First throws
    /// InvalidOperationException; the weak handler keeps the thumb from holding this layout alive.
    /// </summary>
    public CalendarLayout(MainLayoutPanel panel, IEnumerable<LayoutPartDefinition> layoutPartDefinitions)
    {
        foreach (var layoutPartDefinition in layoutPartDefinitions)
        {
            LayoutPartDefinitionsMap.Add(GetCalendarLayoutPartType(layoutPartDefinition), layoutPartDefinition);
        }

        Owner = panel;

        WeakEventManager<Thumb, DragDeltaEventArgs>.AddHandler(
            Owner.Children.OfType<Thumb>().First(t => GetCalendarLayoutPartType(t) == CalendarLayoutPartType.Thumb),
            nameof(Thumb.DragDelta), Thumb_DragDelta);
    }

    public static void SetCalendarLayoutPartType(DependencyObject element, CalendarLayoutPartType value)
    {
        element.SetValue(CalendarLayoutPartTypeProperty, value);
    }

    public static CalendarLayoutPartType GetCalendarLayoutPartType(DependencyObject element)
    {
        return (CalendarLayoutPartType)element.GetValue(CalendarLayoutPartTypeProperty);
    }

    /// <summary>
    /// Only records the horizontal change on the thumb; the widths move later, in ApplyThumbDeltas,
    /// during the measure pass that this invalidation schedules.
    /// </summary>
    public void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        SetThumbDragDelta((sender as Thumb)!, e.HorizontalChange);
        Owner.InvalidateMeasure();
    }

    /// <summary>
    /// Keeps account items out of the band between compact and expanded widths, moving the
    /// difference to or from calendar events. Example with MinWidth 48, MaxCompactWidth 80,
    /// MinExpandedWidth 200: width 150 grows to 200 in full mode and events lose 50; width 70 snaps
    /// to 48 in compact mode and events gain 22; width 250 is left alone and only forced to full
    /// mode.
    /// </summary>
    private void EnsureAccountItemsMinExpandedWidth()
    {
        var accountItemsDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems];
        var calendarEventsDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents];
        var accountItems = FindFrameworkElement(CalendarLayoutPartType.AccountItems);

        if (DoubleUtil.LessThan(accountItemsDefinition.Width, accountItemsDefinition.MinExpandedWidth))
        {
            if (DoubleUtil.GreaterThan(accountItemsDefinition.Width, accountItemsDefinition.MaxCompactWidth))
            {
                var width = accountItemsDefinition.MinExpandedWidth - accountItemsDefinition.Width;

                accountItemsDefinition.Width += width;
                calendarEventsDefinition.Width -= width;

                if (CompactControlProperties.GetDisplayMode(accountItems!) == DisplayMode.Compact)
                {
                    CompactControlProperties.SetDisplayMode(accountItems!, DisplayMode.Full);
                }
            }
            else
            {
                // Here width is negative when the part is wider than MinWidth, so subtracting it
                // gives calendar events the freed space.
                var width = accountItemsDefinition.MinWidth - accountItemsDefinition.Width;
                accountItemsDefinition.Width += width;
                calendarEventsDefinition.Width -= width;
                CompactControlProperties.SetDisplayMode(accountItems!, DisplayMode.Compact);
            }
        }
        else
        {
            if (CompactControlProperties.GetDisplayMode(accountItems!) == DisplayMode.Compact)
            {
                CompactControlProperties.SetDisplayMode(accountItems!, DisplayMode.Full);
            }
        }
    }

    /// <summary>
    /// Consumes the accumulated drag once: it shifts width between account items and calendar
    /// events, then resets the delta so the next measure does not apply it again.
    /// </summary>
    private void ApplyThumbDeltas()
    {
        var thumb =
            Owner.Children.OfType<Thumb>().First(t => GetCalendarLayoutPartType(t) == CalendarLayoutPartType.Thumb);

        var thumbDragDelta = GetThumbDragDelta(thumb);
        if (!DoubleUtil.IsZero(thumbDragDelta))
        {
            var accountItemsDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems];
            var calendarEventsDefinition = LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents];

            ApplyThumbDelta(thumbDragDelta, Orientation.Horizontal, accountItemsDefinition, calendarEventsDefinition);
            SetThumbDragDelta(thumb, 0);
        }
    }

    private FrameworkElement? FindFrameworkElement(CalendarLayoutPartType layoutPart)
    {
        return Owner.Children.OfType<FrameworkElement>()
            .FirstOrDefault(x => GetCalendarLayoutPartType(x) == layoutPart);
    }

    /// <summary>
    /// Untagged elements return false without a map lookup.
    /// </summary>
    public override bool TryGetLayoutPartDefinitionFromElement(DependencyObject element,
        out LayoutPartDefinition? partDefinition)
    {
        partDefinition = null;
        var result = false;
        var calendarLayoutPartType = GetCalendarLayoutPartType(element);
        if (calendarLayoutPartType != CalendarLayoutPartType.None)
        {
            result = LayoutPartDefinitionsMap.TryGetValue(calendarLayoutPartType, out partDefinition);
        }

        return result;
    }

    protected override bool TryGetFrameworkElementFromLayoutPartDefinition(LayoutPartDefinition partDefinition,
        out FrameworkElement? frameworkElement)
    {
        frameworkElement = null;
        var result = false;
        var calendarLayoutPartType = GetCalendarLayoutPartType(partDefinition);
        if (calendarLayoutPartType != CalendarLayoutPartType.None)
        {
            frameworkElement = FindFrameworkElement(calendarLayoutPartType);
            result = frameworkElement is not null;
        }

        return result;
    }

    /// <summary>
    /// Order matters: drag deltas and the width rules change the definitions before fitting, so the
    /// fit sees the final user-chosen widths.
    /// </summary>
    public override Size MeasureOverride(Size availableSize)
    {
        UpdateDpi();
        double desiredWidth = 0;
        double desiredHeight = 0;

        ApplyThumbDeltas();

        EnsureAccountItemsMinExpandedWidth();
        AdjustLayoutPartsToFit(availableSize);
        var requiresAdjustment = false;

        foreach (var layoutPartDefinition in LayoutPartDefinitionsMap.Values)
        {
            var calendarLayoutPartType = GetCalendarLayoutPartType(layoutPartDefinition);
            var frameworkElement = FindFrameworkElement(calendarLayoutPartType);

            // measure
            var measureSize = new Size(layoutPartDefinition.AutoWidth ? double.PositiveInfinity : layoutPartDefinition.Width,
                layoutPartDefinition.AutoHeight ? double.PositiveInfinity : layoutPartDefinition.Height);

            // Auto dimensions get an infinite constraint so the element reports its natural size;
            // the ! assumes every definition has a tagged child and throws NullReferenceException
            // otherwise.
            frameworkElement!.Measure(measureSize);

            // check desired size

            // check width
            if (layoutPartDefinition.AutoWidth)
            {
                // Compares against the cached desired width rather than the current Width, so
                // refitting happens only when the element's own desired size changes.
                if (!DoubleUtil.AreClose(GetDesiredSizeCache(layoutPartDefinition).Width, frameworkElement.DesiredSize.Width))
                {
                    SetDesiredSizeCache(layoutPartDefinition, new Size(frameworkElement.DesiredSize.Width,
                        GetDesiredSizeCache(layoutPartDefinition).Height));
                    layoutPartDefinition.Width = RoundLayoutValue(frameworkElement.DesiredSize.Width);

                    requiresAdjustment = true;
                }
            }

            // check height
            if (layoutPartDefinition.AutoHeight)
            {
                if (!DoubleUtil.AreClose(GetDesiredSizeCache(layoutPartDefinition).Height, frameworkElement.DesiredSize.Height))
                {
                    SetDesiredSizeCache(layoutPartDefinition, new Size(GetDesiredSizeCache(layoutPartDefinition).Width,
                        frameworkElement.DesiredSize.Height));
                    layoutPartDefinition.Height = RoundLayoutValue(frameworkElement.DesiredSize.Height);

                    requiresAdjustment = true;
                }
            }

            // Refits right away so the parts measured later use updated sizes; the flag is never
            // cleared, so every later iteration refits as well.
            if (requiresAdjustment)
            {
                AdjustLayoutPartsToFit(availableSize);
            }
        }

        // With a finite constraint the panel claims the whole available size.
        var size = new Size
        {
            Width = double.IsPositiveInfinity(availableSize.Width) ? desiredWidth : availableSize.Width,
            Height = double.IsPositiveInfinity(availableSize.Height) ? desiredHeight : availableSize.Height
        };

        return Owner.UseLayoutRounding ? RoundLayoutSize(size) : size;
    }

    /// <summary>
    /// Walks the definitions in map order, advancing left for side-by-side parts and top only after
    /// the Banderol.
    /// </summary>
    public override Size ArrangeOverride(Size finalSize)
    {
        EnableCalendarParts();

        double left = 0;
        double top = 0;

        foreach (var layoutPartDefinition in LayoutPartDefinitionsMap.Values)
        {
            var calendarLayoutPartType = GetCalendarLayoutPartType(layoutPartDefinition);
            var frameworkElement = FindFrameworkElement(calendarLayoutPartType);
            frameworkElement!.Arrange(new Rect(left, top, layoutPartDefinition.Width, layoutPartDefinition.Height));

            // The Banderol spans above calendar events, so later parts start below it instead of
            // to its right.
            if (calendarLayoutPartType == CalendarLayoutPartType.Banderol)
            {
                top += layoutPartDefinition.Height;
            }
            else
            {
                if (CompactControlProperties.GetDisplayMode(frameworkElement) != DisplayMode.Overlay)
                {
                    left += layoutPartDefinition.Width;
                }
                else
                {
                    // An overlay part reserves only its MinWidth, so the next part starts beneath
                    // its extra width; ZIndex 1 draws it on top.
                    left += layoutPartDefinition.MinWidth;
                    frameworkElement.SetValue(Panel.ZIndexProperty, 1);
                }
            }
        }

        HideForeignParts();

        return finalSize;
    }

    /// <summary>
    /// Shows every tagged child on each arrange pass.
    /// </summary>
    private void EnableCalendarParts()
    {
        foreach (var uiElement in Owner.Children.OfType<UIElement>())
        {
            if (GetCalendarLayoutPartType(uiElement) != CalendarLayoutPartType.None)
            {
                uiElement.Visibility = Visibility.Visible;
            }
        }
    }

    protected override bool IsElementFromLayout(UIElement element)
    {
        return GetCalendarLayoutPartType(element) != CalendarLayoutPartType.None;
    }

    /// <summary>
    /// Sums the horizontal space in use: overlay parts count MinWidth, and the Banderol is excluded
    /// because it shares the calendar events' width. Example: account items 200, thumb 4, events
    /// 700 gives 904.
    /// </summary>
    private double CalculateTotalWidth()
    {
        double totalWidth = 0;

        foreach (var layoutPartDefinition in LayoutPartDefinitionsMap.Values)
        {
            var layoutPartType = GetCalendarLayoutPartType(layoutPartDefinition);
            var element = FindFrameworkElement(layoutPartType);

            if (CompactControlProperties.GetDisplayMode(element!) == DisplayMode.Overlay)
            {
                totalWidth += layoutPartDefinition.MinWidth;
            }
            else if (layoutPartType != CalendarLayoutPartType.Banderol)
            {
                totalWidth += layoutPartDefinition.Width;
            }
        }

        return totalWidth;
    }

    /// <summary>
    /// Calendar events come first, so they absorb a surplus before account items do.
    /// </summary>
    private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByExpandPriority()
    {
        return new List<LayoutPartDefinition>
        {
            LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents],
            LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems]
        };
    }

    /// <summary>
    /// Same order as for expanding: calendar events give up width first.
    /// </summary>
    private IEnumerable<LayoutPartDefinition> GetLayoutPartDataSortedByShrinkPriority()
    {
        return new List<LayoutPartDefinition>
        {
            LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents],
            LayoutPartDefinitionsMap[CalendarLayoutPartType.AccountItems]
        };
    }

    private void AdjustLayoutPartsToFit(Size containerSize)
    {
        AdjustLayoutPartWidthsToFit(containerSize.Width);
        AdjustLayoutPartHeightsToFit(containerSize.Height);
    }

    /// <summary>
    /// Account items and the thumb span the full height; calendar events get the rest below the
    /// Banderol, e.g. 800 - 40 = 760. The Banderol keeps its own height.
    /// </summary>
    private void AdjustLayoutPartHeightsToFit(double containerHeight)
    {
        if (!double.IsPositiveInfinity(containerHeight))
        {
            foreach (var layoutPartDefinition in LayoutPartDefinitionsMap.Values)
            {
                var calendarLayoutPartType = GetCalendarLayoutPartType(layoutPartDefinition);
                if (calendarLayoutPartType == CalendarLayoutPartType.AccountItems ||
                    calendarLayoutPartType == CalendarLayoutPartType.Thumb)
                {
                    layoutPartDefinition.Height = containerHeight;
                }
                else if (calendarLayoutPartType == CalendarLayoutPartType.CalendarEvents)
                {
                    layoutPartDefinition.Height = containerHeight - LayoutPartDefinitionsMap[CalendarLayoutPartType.Banderol].Height;
                }
            }
        }
    }

    /// <summary>
    /// Each pass offers the whole remaining gap to the next part and recomputes the total, stopping
    /// once it matches. Example: container 1000, total 904 gives a delta of 96, tried on calendar
    /// events first.
    /// </summary>
    private void AdjustLayoutPartWidthsToFit(double containerWidth)
    {
        if (!double.IsPositiveInfinity(containerWidth))
        {
            var totalWidth = CalculateTotalWidth();
            if (!DoubleUtil.AreClose(totalWidth, containerWidth))
            {
                var layoutPartDataCollection = DoubleUtil.LessThan(totalWidth, containerWidth)
                    ? GetLayoutPartDataSortedByExpandPriority()
                    : GetLayoutPartDataSortedByShrinkPriority();

                foreach (var layoutPartDefinition in layoutPartDataCollection)
                {
                    var delta = containerWidth - totalWidth;
                    ApplyDelta(layoutPartDefinition, Orientation.Horizontal, delta);

                    totalWidth = CalculateTotalWidth();
                    if (DoubleUtil.AreClose(totalWidth, containerWidth))
                    {
                        break;
                    }
                }
            }

            // Runs even when no adjustment was needed, so the Banderol always matches the width of
            // the calendar events below it.
            LayoutPartDefinitionsMap[CalendarLayoutPartType.Banderol].Width =
                LayoutPartDefinitionsMap[CalendarLayoutPartType.CalendarEvents].Width;
        }
    }
}
