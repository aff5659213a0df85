/*
 * Writes tooltip content from a ribbon descriptor onto a control through attached properties. One
 * path uses ScreenTip, and the other uses FluentScreenTip with show delay, disabled state and
 * placement settings. In both, a non-empty title is passed with the descriptor's input bindings to
 * build the final title, so shortcuts can appear in it.
 */
using QuareFen.Wpf.Controls.Behaviors;
using MiraLor.Utils;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadToolTipEnhancer
    {
        /// <summary>
        /// The ScreenTip path used by the ribbon enhancers. Placement is then set with the flag
        /// true.
        /// </summary>
        internal static void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor controlDescriptor)
        {
            UpdateToolTipTitle(control, controlDescriptor);
            UpdateToolTipDescription(control, controlDescriptor);
            ScreenTipHelper.EnsureTooltipPlacement(control, true);
        }

        /// <summary>
        /// isRibbonAligned is stored on the control and also passed to the placement helper, so
        /// both agree.
        /// </summary>
        internal static void EnhanceFluentToolTip(DependencyObject control, RibbonControlDescriptor controlDescriptor, bool isRibbonAligned = true)
        {
            string title = controlDescriptor.ToolTipTitle;

            if (!string.IsNullOrEmpty(title))
            {
                title = TooltipEnhancersHelper.GenerateTooltipTitle(title, controlDescriptor.InputBindings);
            }

            control.SetValue(FluentScreenTip.TitleProperty, title);
            control.SetValue(FluentScreenTip.DescriptionProperty, controlDescriptor.ToolTipDescription);
            control.SetValue(FluentScreenTip.IsRibbonAlignedProperty, isRibbonAligned);

            // The tooltip appears after 500 ms and is not shown while the control is disabled.
            ToolTipService.SetInitialShowDelay(control, 500);
            ToolTipService.SetShowOnDisabled(control, false);

            ScreenTipHelper.SetFluentScreenTipPlacement(control, isRibbonAligned);
        }

        private static void UpdateToolTipDescription(DependencyObject d, RibbonControlDescriptor controlDescriptor)
        {
            d.SetValue(ScreenTip.DescriptionProperty, controlDescriptor.ToolTipDescription);
        }

        private static void UpdateToolTipTitle(DependencyObject d, RibbonControlDescriptor controlDescriptor)
        {
            string title = controlDescriptor.ToolTipTitle;

            // A null or empty title is written as is, so no title is built from the shortcuts
            // alone.
            if (!string.IsNullOrEmpty(title))
            {
                title = TooltipEnhancersHelper.GenerateTooltipTitle(title, controlDescriptor.InputBindings);
            }

            d.SetValue(ScreenTip.TitleProperty, title);
        }
    }
}
