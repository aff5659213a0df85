/*
 * Applies a RibbonControlDescriptor to a RepeatButton. Its content becomes an image chosen by the
 * icon size, a command is looked up by descriptor name if none is set, and the button automation
 * id is assigned. The title step does nothing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using QuareFen.Wpf.Controls.Imaging;

namespace MiraLor.ResourceManagement.ControlEnhancers;

internal class RepeatButtonEnhancer : RibbonControlEnhancerBase
{
    internal override bool IsSuitable(DependencyObject control, string controlId)
    {
        return control is RepeatButton;
    }

    protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        RepeatButton repeatButton = control as RepeatButton;
        FlowDirection flowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
        MsImage image = new MsImage() { FlowDirection = flowDirection };
        // BeginInit and EndInit group the flow direction and moniker setup into one
        // initialization.
        image.BeginInit();

        // Large picks the large image; every other size uses the small one. The cast throws if the
        // value is not an RalleNixSize.
        RalleNixSize ralleNixSize = (RalleNixSize)control.GetValue(RibbonControl.IconSizeProperty);
        if (ralleNixSize == RalleNixSize.Large)
        {
            image.Moniker = descriptor.LargeImage;
        }
        else
        {
            image.Moniker = descriptor.SmallImage;
        }

        image.EndInit();
        // Replaces whatever content the button had.
        repeatButton.Content = image;
    }

    /// <summary>
    /// Empty, so no title is applied to repeat buttons.
    /// </summary>
    protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
    {
    }

    protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        if (descriptor.FiresCommand)
        {
            RepeatButton button = control as RepeatButton;
            if (button.Command == null)
            {
                // Assigned directly as a local value, and only when no command exists and the
                // descriptor fires commands.
                button.Command = ControlsManager.StringToCommand(descriptor.Name);
            }
        }
    }

    protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
    {
        // Empty when the descriptor has no button title id.
        SetAutomatonId(control, descriptor.ButtonAutomationId);
    }
}
