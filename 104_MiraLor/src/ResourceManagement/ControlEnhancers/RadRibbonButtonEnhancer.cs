/*
 * Fills a RadRibbonButton from its ribbon descriptor using the shared base helpers. The button's
 * Size decides whether text and a large image are shown. The command is only filled in when none
 * is set.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadRibbonButtonEnhancer : RadRibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadRibbonButton;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonButton ribbonButton = control as RadRibbonButton;
            // Both images come from the descriptor, but the large image is cleared unless Size is
            // Large.
            EnhanceImageBase(control, descriptor, RadRibbonButton.SmallImageProperty, RadRibbonButton.LargeImageProperty, ribbonButton.Size);
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonButton ribbonButton = control as RadRibbonButton;
            // A Small button gets null text, and every other size gets ButtonTitle. Access text is
            // set in both cases.
            EnhanceButtonTitleAndAcessKeys(control, descriptor, RadRibbonButton.TextProperty, ribbonButton.Size);
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            if (descriptor.FiresCommand)
            {
                RadRibbonButton ribbonButton = control as RadRibbonButton;
                // An existing command is kept. Otherwise the command is looked up from the
                // descriptor name.
                if (ribbonButton.Command == null)
                {
                    ribbonButton.Command = ControlsManager.StringToCommand(descriptor.Name);
                }
            }
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
