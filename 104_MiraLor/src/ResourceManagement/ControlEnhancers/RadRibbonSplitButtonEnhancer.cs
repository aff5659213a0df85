/*
 * Fills a RadRibbonSplitButton from its ribbon descriptor through the shared base helpers. Images
 * and title follow the button's Size, no command is set, and the automation id comes from the
 * descriptor's button id.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadRibbonSplitButtonEnhancer : RadRibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadRibbonSplitButton;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonSplitButton splitButton = control as RadRibbonSplitButton;
            // Large buttons get both images. Other sizes get the small image with the large image
            // cleared.
            EnhanceImageBase(control, descriptor, RadRibbonSplitButton.SmallImageProperty, RadRibbonSplitButton.LargeImageProperty, splitButton.Size);
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonSplitButton splitButton = control as RadRibbonSplitButton;
            // Small buttons show no text. Access text is written for every size.
            EnhanceButtonTitleAndAcessKeys(control, descriptor, RadRibbonSplitButton.TextProperty, splitButton.Size);
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // Nothing to do here by design.
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
