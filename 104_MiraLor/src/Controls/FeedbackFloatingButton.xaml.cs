/*
 * Animates the Pill element between a collapsed width of 32 and its content's measured width. Each
 * time it becomes visible it snaps collapsed and, three seconds later, expands only if the
 * HelpCenterViewModel grants the greeting, then collapses after three more seconds. Hovering or an
 * open drop-down holds it expanded.
 */
using MiraLor.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

#nullable disable
namespace MiraLor.Controls;

public partial class FeedbackFloatingButton : UserControl
{
    private static readonly TimeSpan ShownFor = TimeSpan.FromSeconds(3);
    private static readonly Duration Slide = new Duration(TimeSpan.FromMilliseconds(180));
    private static readonly TimeSpan StaysBeforeGreeting = TimeSpan.FromSeconds(3);
    private const double CollapsedWidth = 32;

    private readonly DispatcherTimer collapse = new DispatcherTimer { Interval = ShownFor };
    private readonly DispatcherTimer greet = new DispatcherTimer { Interval = StaysBeforeGreeting };
    private double expandedWidth;

    public FeedbackFloatingButton()
    {
        InitializeComponent();

        collapse.Tick += (_, _) => CollapseUnlessBusy();
        greet.Tick += (_, _) => Greet();
        IsVisibleChanged += (_, _) => OnShownOrHidden();
        Unloaded += (_, _) => StopTimers();

        Pill.MouseEnter += (_, _) => KeepExpanded();
        Pill.MouseLeave += (_, _) => CollapseUnlessBusy();
        Pill.DropDownOpened += (_, _) => KeepExpanded();
        Pill.DropDownClosed += (_, _) => CollapseUnlessBusy();
    }

    private void OnShownOrHidden()
    {
        StopTimers();
        if (!IsVisible)
            return;

        Settle(CollapsedWidth);
        greet.Start();
    }

    private void Greet()
    {
        greet.Stop();
        // TryTakeFeedbackGreeting must return exactly true; a false result, or a data context that
        // is missing or of another type, leaves the pill collapsed.
        if (!IsVisible || (DataContext as HelpCenterViewModel)?.TryTakeFeedbackGreeting() != true)
            return;

        Animate(ExpandedWidth());
        collapse.Start();
    }

    private void StopTimers()
    {
        greet.Stop();
        collapse.Stop();
    }

    private void KeepExpanded()
    {
        collapse.Stop();
        Animate(ExpandedWidth());
    }

    private void CollapseUnlessBusy()
    {
        collapse.Stop();
        // Mouse leave and drop-down close both come here, so each checks the other condition
        // before shrinking.
        if (Pill.IsMouseOver || Pill.IsOpen)
            return;
        Animate(CollapsedWidth);
    }

    /// <summary>The expanded width is the natural size of the pill's inner content.</summary>
    private double ExpandedWidth()
    {
        // Measured once and cached; a missing PillContent part returns 32 without caching, so the
        // lookup is tried again on the next call.
        if (expandedWidth > 0)
            return expandedWidth;

        Pill.ApplyTemplate();
        if (Pill.Template.FindName("PillContent", Pill) is not FrameworkElement content)
            return CollapsedWidth;

        content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        // Floors the result at the collapsed width: content measuring 140 expands to 140, content
        // measuring 20 stays at 32.
        expandedWidth = Math.Max(CollapsedWidth, content.DesiredSize.Width);
        return expandedWidth;
    }

    private void Settle(double width)
    {
        // The running animation is cleared first because an active animation's value overrides the
        // local Width set next.
        Pill.BeginAnimation(WidthProperty, null);
        Pill.Width = width;
    }

    private void Animate(double width)
    {
        Pill.BeginAnimation(WidthProperty, new DoubleAnimation(width, Slide)
        {
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
        });
    }
}
