/*
 * Popup tied to a target element that shows a view model through a Control with the given
 * template. The internal constructor creates an 800 ms DispatcherTimer, which it does not start,
 * places the popup horizontally near the pointer and opens it at once.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using OfficeSuite.Organizer.Wpf.Controls.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class MailPopup : Popup
{
    private static readonly TimeSpan TimerInterval = TimeSpan.FromMilliseconds(800);
    private const int BaseHorizontalOffset = 3;

    public MailPopup()
    {
        AutomationProperties.SetAutomationId(this, "MailAddressTooltip");
    }

    internal DispatcherTimer Timer { get; }

    internal MailPopup(FrameworkElement placementTarget, IMailAddressPopupViewModel viewModel, ControlTemplate childTemplate) : this()
    {
        PlacementTarget = placementTarget;
        DataContext = viewModel;

        Child = new Control
        {
            Template = childTemplate
        };

        Timer = new DispatcherTimer
        {
            Interval = TimerInterval,
        };

        if (SystemParameters.IsMenuDropRightAligned)
        {
            // With right-aligned menus, a pointer at X 50 over a 120-wide target gives 50 + 3 −
            // 120 = −67. Otherwise the offset is 50 − 3 = 47.
            HorizontalOffset = Mouse.GetPosition(placementTarget).X + BaseHorizontalOffset - placementTarget.ActualWidth;
        }
        else
        {
            HorizontalOffset = Mouse.GetPosition(placementTarget).X - BaseHorizontalOffset;
        }

        IsOpen = true;
    }
}
