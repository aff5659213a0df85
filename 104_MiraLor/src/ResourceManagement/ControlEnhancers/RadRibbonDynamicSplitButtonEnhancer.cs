using MiraLor.ResourceManagement.ControlWrappers;
using System.Windows;
using Telerik.Windows.Controls;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    /// <summary>
    /// Inherits image and title handling from the split button enhancer. It changes only how the
    /// command is filled in and which id is used.
    /// </summary>
    internal class RadRibbonDynamicSplitButtonEnhancer : RadRibbonSplitButtonEnhancer
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            return control is RadRibbonDynamicSplitButton;
        }

        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            if (descriptor.FiresCommand)
            {
                RadRibbonDynamicSplitButton dynamicSplitButton = control as RadRibbonDynamicSplitButton;
                // Unlike the plain ribbon button, this assigns the command without checking for an
                // existing one, replacing any Command set before.
                dynamicSplitButton.Command = ControlsManager.StringToCommand(descriptor.Name);
            }
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
