/*
 * Fills a RadRibbonToggleButton from its ribbon descriptor through the shared base helpers. Images
 * and text follow the button's Size, and an existing command is kept. The automation id falls back
 * to another descriptor id when the button id is empty.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    internal class RadRibbonToggleButtonEnhancer : RadRibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadRibbonToggleButton;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonToggleButton toggleEbutton = control as RadRibbonToggleButton;
            // Both images are taken from the descriptor. Only Large keeps the large image, and
            // smaller sizes have it set to null.
            EnhanceImageBase(control, descriptor, RadRibbonToggleButton.SmallImageProperty, RadRibbonToggleButton.LargeImageProperty, toggleEbutton.Size);
        }

        protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            RadRibbonToggleButton ribbonButton = control as RadRibbonToggleButton;
            EnhanceButtonTitleAndAcessKeys(control, descriptor, RadRibbonToggleButton.TextProperty, ribbonButton.Size);
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            if (descriptor.FiresCommand)
            {
                RadRibbonToggleButton toggleButton = control as RadRibbonToggleButton;
                // A command already set on the toggle is left in place. Otherwise the command
                // comes from the descriptor name.
                if (toggleButton.Command == null)
                {
                    toggleButton.Command = ControlsManager.StringToCommand(descriptor.Name);
                }
            }
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            string automationId = descriptor.ButtonAutomationId;

            // A null or empty ButtonAutomationId falls back to OtherAutomationId, which is written
            // even if it is empty too.
            if (string.IsNullOrEmpty(automationId))
            {
                automationId = descriptor.OtherAutomationId;
            }

            SetAutomatonId(control, automationId);

        }
    }
}
