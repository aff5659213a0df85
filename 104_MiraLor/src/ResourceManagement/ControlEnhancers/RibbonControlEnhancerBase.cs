/*
 * Applies a ribbon control's descriptor, looked up by control id through ControlsManager, to a WPF
 * control instance by setting its title, command, screen tip, images and automation id. Enhance
 * fetches the descriptor once and runs each descriptor-based step in turn, while EnhanceImage and
 * EnhanceTooltip let a caller refresh just one aspect by id. Title and automation id do nothing
 * here and are left to derived enhancers, which reuse the protected helpers for button titles, key
 * tips, small and large images, and automation ids that never overwrite a value already set or
 * bound.
 */
namespace MiraLor.ResourceManagement.ControlEnhancers;

using QuareFen.Wpf.Controls.Behaviors;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Imaging;

/// <summary>
/// This abstract class provides common implementation for enhancing a control instance.
/// </summary>
internal abstract class RibbonControlEnhancerBase : RibbonControlEnhancer
{
    /// <summary>
    /// Apply properties from <see cref="RibbonControlDescriptor"/> to control.
    /// </summary>
    /// <param name="control">Control instance.</param>
    /// <param name="controlId">Control id string.</param>
    internal override void Enhance(DependencyObject control, string controlId)
    {
        // An unknown id yields no descriptor, and then the control is left untouched.
        var descriptor = ControlsManager.GetDescriptor(controlId);

        if (descriptor != null)
        {
            // The steps run in this order: title, command, tooltip, image, automation id.
            this.EnhanceTitle(control, descriptor);

            this.EnhanceCommand(control, descriptor);

            this.EnhanceTooltip(control, descriptor);

            this.EnhanceImage(control, descriptor);

            this.EnhanceAutomationId(control, descriptor);
        }
    }

    internal override void EnhanceImage(DependencyObject control, string controlId)
    {
        // Like Enhance, but applies only the image, so images can be refreshed without reapplying
        // the rest.
        var descriptor = ControlsManager.GetDescriptor(controlId);

        if (descriptor != null)
        {
            this.EnhanceImage(control, descriptor);
        }
    }

    internal override void EnhanceTooltip(DependencyObject control, string controlId)
    {
        var descriptor = ControlsManager.GetDescriptor(controlId);

        if (descriptor is not null)
        {
            this.EnhanceTooltip(control, descriptor);
        }
    }

    /// <summary>
    /// Ribbon controls get both flags as true, whereas ScreenTipEnhancer's own defaults are false
    /// and true, so callers through this base always get the no-ribbon placement adjustment.
    /// </summary>
    protected override void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor) 
        => this.EnhanceTooltip(control, descriptor, shouldAdjustNoRibbonPosition: true, isRibbonAligned: true);

    protected void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor, bool shouldAdjustNoRibbonPosition, bool isRibbonAligned)
    {
        ScreenTipEnhancer.EnhanceToolTip(control, descriptor, shouldAdjustNoRibbonPosition, isRibbonAligned);
    }

    protected void EnhanceButtonTitle(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty titleProperty, bool isControllSmallSize)
    {
        // A small control gets its title cleared to null rather than left as it was, so switching
        // from large to small removes a previously shown title.
        if (!isControllSmallSize)
        {
            control.SetValue(titleProperty, descriptor.ButtonTitle);
        }
        else
        {
            control.SetValue(titleProperty, null);
        }
    }

    protected void EnhanceButtonControlAccessText(DependencyObject control, DependencyProperty keyTipProperty, RibbonControlDescriptor descriptor)
    {
        // The key tip always comes from the descriptor, whatever the control's size.
        control.SetValue(keyTipProperty, descriptor.GetAccessText(true));
    }

    /// <summary>
    /// Set the title and the access keys to buttons. The title is set only for large size buttons; for small buttons it is cleared.
    /// </summary>
    /// <param name="control">Control to enhance.</param>
    /// <param name="descriptor">Descriptor used to set the button title text.</param>
    /// <param name="titleProperty">Buttons's title property to fetch.</param>
    /// <param name="keyTipProperty">Buttons's keytip property to fetch.</param>
    /// <param name="isControlSmallSize">Indicate if control is in small size state.</param>
    protected void EnhanceButtonTitleAndAcessKeys(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty titleProperty, DependencyProperty keyTipProperty, bool isControlSmallSize)
    {
        this.EnhanceButtonTitle(control, descriptor, titleProperty, isControlSmallSize);

        this.EnhanceButtonControlAccessText(control, keyTipProperty, descriptor);
    }

    /// <summary>
    /// Empty here, so Enhance sets no title unless a derived enhancer overrides this.
    /// </summary>
    protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
    {
    }

    protected void EnhanceImageBase(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty smallImage, DependencyProperty largeImage, bool isControlLargeSize)
    {
        // Both images take the control's image flow direction, so they match each other.
        var controlFlowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
        var sImage = new MsImage();
        sImage.BeginInit();
        sImage.FlowDirection = controlFlowDirection;
        sImage.Moniker = descriptor.SmallImage;
        sImage.EndInit();
        // The small image is always set; only the large image depends on size.
        control.SetValue(smallImage, sImage);

        if (isControlLargeSize)
        {
            var lImage = new MsImage();
            lImage.BeginInit();
            lImage.FlowDirection = controlFlowDirection;
            lImage.Moniker = descriptor.LargeImage;
            lImage.EndInit();
            control.SetValue(largeImage, lImage);
        }
        else
        {
            // A control that is not large size gets a null large image, clearing any earlier one.
            control.SetValue(largeImage, null);
        }
    }

    protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
    {
    }

    protected void SetAutomatonId(DependencyObject control, string automationId)
    {
        // An existing non-empty id or a binding wins, so descriptor ids never replace ids set in
        // markup or bound.
        if (!this.HasExplicitValueForAutomationId(control))
        {
            control.SetValue(AutomationProperties.AutomationIdProperty, automationId);
        }
    }

    protected bool HasExplicitValueForProperty(DependencyObject control, DependencyProperty property)
    {
        // A value counts as explicit if it is non-null or bound; an empty string counts here,
        // unlike in the automation id check below.
        return control.GetValue(property) != null || this.HasBindingForProperty(control, property);
    }

    protected bool HasExplicitValueForAutomationId(DependencyObject control)
    {
        DependencyProperty automationIdProperty = AutomationProperties.AutomationIdProperty;

        // An empty string is treated as unset, so "" can still be replaced by the descriptor's id.
        if (control.GetValue(automationIdProperty) is string automationId && 
            !string.IsNullOrEmpty(automationId))
        {
            return true;
        }

        if (this.HasBindingForProperty(control, automationIdProperty))
        {
            return true;
        }

        return false;
    }

    protected bool HasBindingForProperty(DependencyObject control, DependencyProperty property)
    {
        // Only a plain Binding is detected, since GetBinding returns null for other binding kinds.
        return BindingOperations.GetBinding(control, property) != null;
    }
}
