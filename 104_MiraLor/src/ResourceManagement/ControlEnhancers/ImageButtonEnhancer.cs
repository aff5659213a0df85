/*
 * Fits an ImageButton to a descriptor. Its Content becomes a new image whose moniker is chosen
 * from the control's icon size and whose flow direction comes from the control. There is no title.
 * A command is assigned only when none is set.
 */
using System.Windows;
using System.Windows.Controls;

using QuareFen.Wpf.Controls.Imaging;

using MiraLor.ResourceManagement.ControlWrappers;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It refers to ImageButton which has an Image as a Content
	/// </summary>
	internal class ImageButtonEnhancer : RibbonControlEnhancerBase
	{
		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is ImageButton;
		}

		protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			ImageButton button = control as ImageButton;

			if (button != null)
			{
				// Read from the control so the image follows its ImageFlowDirection attached
				// value.
				var flowDirection = (FlowDirection)control.GetValue(RibbonControl.ImageFlowDirectionProperty);

				MsImage image = new MsImage() //use ms image with flowdirection bindable
				{
					FlowDirection = flowDirection
				};

				// BeginInit and EndInit group the moniker assignment into one initialization.
				image.BeginInit();
				// Only Large picks LargeImage. Every other icon size falls back to SmallImage.
				if ((RalleNixSize)control.GetValue(RibbonControl.IconSizeProperty) == RalleNixSize.Large)
				{
					image.Moniker = descriptor.LargeImage;
				}
				else
				{
					image.Moniker = descriptor.SmallImage;
				}
				image.EndInit();
				// Each call builds a new image and replaces whatever Content was there.
				button.Content = image;
			}
		}

		protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			// The Content holds the image, so no title is written.
			return;
		}

		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (descriptor.FiresCommand)
			{
				ImageButton button = control as ImageButton;
				// An existing command is kept.
				if (button.Command == null)
				{
					button.Command = ControlsManager.StringToCommand(descriptor.Name); ;
				}
			}
		}

		protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			SetAutomatonId(control, descriptor.ButtonAutomationId);
		}
	}
}
