using MiraLor.ResourceManagement.ControlWrappers;
using System.Windows;
using Telerik.Windows.Controls.RibbonView;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    /// <summary>
    /// Toggle variant with the title shown below the image. It keeps the parent's command step but
    /// overrides the image, title and automation id steps.
    /// </summary>
    internal class RadRibbonToggleButtonBottomTitleEnhancer : RadRibbonToggleButtonEnhancer
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadRibbonToggleButtonBottomTitle;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // The bottom title and the image are switched very because of a ribbon bug
            RadRibbonToggleButtonBottomTitle button = control as RadRibbonToggleButtonBottomTitle;
            // The title is set regardless of Size, unlike the other buttons.
            button.ButtonTitle = descriptor.ButtonTitle;

            EnhanceButtonControlAccessText(control, KeyTipService.AccessTextProperty, descriptor);
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // The bottom title and the image are switched very because of a ribbon bug
            RadRibbonToggleButtonBottomTitle button = control as RadRibbonToggleButtonBottomTitle;
            // Only the large image is used, whatever the size.
            button.Image = descriptor.LargeImage;
        }

        /// <summary>
        /// Unlike the parent toggle enhancer, this has no fallback to OtherAutomationId.
        /// </summary>
        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
