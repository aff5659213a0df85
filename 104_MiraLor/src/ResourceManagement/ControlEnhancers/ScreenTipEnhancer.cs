/*
 * Fills a control's fluent screen tip from a descriptor: the title, with input bindings added when
 * it is not empty, the description, and the alignment flag, plus tooltip timing and placement. The
 * optional no-ribbon adjustment runs only when requested, after the placement is set.
 */
namespace MiraLor.ResourceManagement.ControlEnhancers;

using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Behaviors;
using System.Windows;
using System.Windows.Controls;

internal class ScreenTipEnhancer
{
    internal static void EnhanceToolTip(DependencyObject control, RibbonControlDescriptor controlDescriptor, bool shouldAdjustNoRibbonPlacement = false, bool isRibbonAligned = true)
    {
        string formattedTitle = controlDescriptor.ToolTipTitle;
        // A null or empty title is passed through unchanged instead of being formatted.
        if (!string.IsNullOrEmpty(formattedTitle))
        {
            formattedTitle = TooltipEnhancersHelper.GenerateTooltipTitle(formattedTitle, inputBindings: controlDescriptor.InputBindings);
        }
        control.SetValue(FluentScreenTip.TitleProperty, formattedTitle);

        control.SetValue(FluentScreenTip.DescriptionProperty, controlDescriptor.ToolTipDescription);

        control.SetValue(FluentScreenTip.IsRibbonAlignedProperty, isRibbonAligned);

        // The tooltip appears after 500 milliseconds and never while the control is disabled.
        ToolTipService.SetInitialShowDelay(control, 500);
        ToolTipService.SetShowOnDisabled(control, false);

        ScreenTipHelper.SetFluentScreenTipPlacement(control, isRibbonAligned);

        // Runs after SetFluentScreenTipPlacement, so the adjustment applies to the placement just
        // set.
        if (shouldAdjustNoRibbonPlacement)
        {
            ScreenTipHelper.AdjustNoRibbonPlacement(control);
        }
    }
}
