/*
 * Fills a RadRibbonDropDownButton from its ribbon descriptor through the shared base helpers. The
 * images and title follow the button's Size, and the automation id comes from the descriptor's
 * button id.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadRibbonDropDownButtonEnhancer : RadRibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadRibbonDropDownButton;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonDropDownButton dropDownButton = control as RadRibbonDropDownButton;
            // The small image is always set. The large image is set only when Size is Large and
            // cleared otherwise.
            EnhanceImageBase(control, descriptor, RadRibbonDropDownButton.SmallImageProperty, RadRibbonDropDownButton.LargeImageProperty, dropDownButton.Size);
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // Nothing to do here be design.
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonDropDownButton dropDownButton = control as RadRibbonDropDownButton;
            // Text is cleared for Small buttons and set to ButtonTitle for the others. Access text
            // is always written.
            EnhanceButtonTitleAndAcessKeys(control, descriptor, RadRibbonDropDownButton.TextProperty, dropDownButton.Size);
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
