/*
 * Enhances title bar buttons: it accepts any TitleBarButton whatever its id, shows the
 * descriptor's small image as the button's content, assigns a command named after the descriptor
 * when none is set, and applies the button automation id. It has no title step, so the base class
 * leaves titles unchanged.
 */
namespace MiraLor.ResourceManagement.ControlEnhancers
{
    using System.Windows;
    using QuareFen.Wpf.Controls;
    using QuareFen.Wpf.Controls.Imaging;

    /// <summary>
    /// This class provide implementation for enhancing <see cref="TitleBarButton"/> instance.
    /// </summary>
    internal class TitleBarButtonEnhancer : RibbonControlEnhancerBase
    {
        internal override bool IsSuitable(DependencyObject control, string controlId)
        {
            // The control id is ignored; only the control's type decides.
            return control is TitleBarButton;
        }

        protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            var controlFlowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);
            var rbButton = control as TitleBarButton;
            // Only the small image is used; the descriptor's large image is never read for title
            // bar buttons.
            MsImage normal16 = new MsImage { FlowDirection = controlFlowDirection };
            normal16.BeginInit();
            normal16.Moniker = descriptor.SmallImage;
            normal16.EndInit();
            // The image replaces whatever content the button had.
            rbButton.Content = normal16;
        }
        
        protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // A command already on the button is kept, and descriptors that do not fire a command
            // leave the button with no command.
            if (descriptor.FiresCommand && control is TitleBarButton mSRibbonButton && mSRibbonButton.Command == null)
            {
                mSRibbonButton.Command = ControlsManager.StringToCommand(descriptor.Name);
            }
        }

        protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
        {
            // Uses the descriptor's button automation id, skipped when the control already has a
            // non-empty or bound id.
            this.SetAutomatonId(control, descriptor.ButtonAutomationId);
        }
    }
}
