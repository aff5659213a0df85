/*
 * Shared base for the ribbon control enhancers. Each entry point resolves a
 * RibbonControlDescriptor from the control id and returns quietly when there is none. It then
 * forwards to protected hooks that subclasses override per control type. Common helpers write the
 * title, access text, images, automation id and tooltip through dependency properties, and check
 * for existing values or bindings.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal abstract class RadRibbonControlEnhancerBase : RibbonControlEnhancer
    {
        internal override void Enhance(DependencyObject control, string controlId)
        {
            RibbonControlDescriptor descriptor = ControlsManager.GetDescriptor(controlId);
            if (descriptor != null)
            {
                // Order matters to subclasses. For example, RadMenuItemEnhancer's title step
                // writes gesture text that its own Enhance later replaces, and its tooltip step
                // queues deferred work before the image is set.
                EnhanceTitle(control, descriptor);
                EnhanceCommand(control, descriptor);
                EnhanceTooltip(control, descriptor);
                EnhanceImage(control, descriptor);
                EnhanceAutomationId(control, descriptor);
            }
        }

        /// <summary>
        /// Re-applies only the image, for instance after the size changes, without touching title
        /// or command.
        /// </summary>
        internal override void EnhanceImage(DependencyObject control, string controlId)
        {
            RibbonControlDescriptor descriptor = ControlsManager.GetDescriptor(controlId);
            if (descriptor != null)
            {
                EnhanceImage(control, descriptor);
            }
        }

        /// <summary>
        /// Re-applies only the tooltip. Subclasses can defer or skip it, as the menu item enhancer
        /// does.
        /// </summary>
        internal override void EnhanceTooltip(DependencyObject control, string controlId)
        {
            RibbonControlDescriptor descriptor = ControlsManager.GetDescriptor(controlId);
            if (descriptor != null)
            {
                EnhanceTooltip(control, descriptor);
            }
        }

        protected override void EnhanceTooltip(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // Writes the ScreenTip title and description and fixes the tooltip placement.
            RadToolTipEnhancer.EnhanceTooltip(control, descriptor);
            return;
        }

        /// <summary>
        /// Small controls get their title cleared to null rather than left unchanged, so shrinking
        /// a control removes text that an earlier pass wrote.
        /// </summary>
        protected void EnhanceButtonTitle(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty titleProperty, bool isControllSmallSize)
        {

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
            control.SetValue(keyTipProperty, descriptor.GetAccessText(hasTitle: true));
        }

        /// <summary>
        /// Adapts a ButtonSize to the bool overload. Only ButtonSize.Small counts as small, so
        /// Medium and Large both show the title.
        /// </summary>
        protected void EnhanceButtonTitleAndAcessKeys(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty titleProperty, ButtonSize size)
        {
            EnhanceButtonTitleAndAcessKeys(control, descriptor, titleProperty, KeyTipService.AccessTextProperty, size == ButtonSize.Small);
        }

        protected void EnhanceButtonTitleAndAcessKeys(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty titleProperty, DependencyProperty keyTipProperty, bool isControlSmallSize)
        {
            EnhanceButtonTitle(control, descriptor, titleProperty, isControlSmallSize);
            EnhanceButtonControlAccessText(control, keyTipProperty, descriptor);
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
        }

        protected void EnhanceImageBase(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty smallImage, DependencyProperty largeImage, ButtonSize size)
        {
            EnhanceImageBase(control, descriptor, smallImage, largeImage, size == ButtonSize.Large);
        }

        /// <summary>
        /// The small image is always written, even when null. The large image is written only for
        /// large controls and cleared otherwise.
        /// </summary>
        protected void EnhanceImageBase(DependencyObject control, RibbonControlDescriptor descriptor, DependencyProperty smallImage, DependencyProperty largeImage, bool isControlLargeSize)
        {
            control.SetValue(smallImage, descriptor.SmallImage);

            if (isControlLargeSize)
            {
                control.SetValue(largeImage, descriptor.LargeImage);
            }
            else
            {
                control.SetValue(largeImage, null);
            }
        }

        /// <summary>
        /// The default does nothing, so controls without an override keep their automation id.
        /// </summary>
        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
        }

        protected void SetAutomatonId(DependencyObject control, string automationId)
        {
            control.SetValue(AutomationProperties.AutomationIdProperty, automationId);
        }

        /// <summary>
        /// A non-null current value counts as explicit whatever its source, and so does any
        /// binding, even one whose value is still null.
        /// </summary>
        protected bool HasExplicitValueForProperty(DependencyObject control, DependencyProperty property)
        {
            return control.GetValue(property) != null || HasBindingForProperty(control, property);
        }

        protected bool HasExplicitValueForAutomationId(DependencyObject control)
        {
            DependencyProperty p = AutomationProperties.AutomationIdProperty;
            string s = control.GetValue(p) as string;
            // An empty string counts as unset unless the property is bound.
            return (s != null && !string.IsNullOrEmpty(s)) || HasBindingForProperty(control, p);
        }

        /// <summary>
        /// Only a Binding is detected. Other binding kinds attached to the property are not seen
        /// here.
        /// </summary>
        protected bool HasBindingForProperty(DependencyObject control, DependencyProperty property)
        {
            return BindingOperations.GetBinding(control, property) != null;
        }
    }
}
