/*
 * Fits a plain WPF Button to a ribbon control descriptor. It puts the descriptor's button title
 * into Content, gives it a command named after the descriptor, and sets the button automation id.
 * Images are skipped.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It referes to System.Windows.Controls.Button
	/// </summary>
	internal class ButtonEnhancer : RibbonControlEnhancerBase
	{

		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			// Any Button matches, whatever the controlId.
			return control is Button;
		}

		protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			// This control cannot have images
			return;
		}

		protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			Button button = control as Button;
			// A null title leaves the existing Content as it is.
			if (descriptor.ButtonTitle != null)
			{
				button.Content = descriptor.ButtonTitle;
			}
		}

		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (descriptor.FiresCommand)
			{
				Button button = control as Button;
				// A command that is already set, for example in markup, is kept. Only a null
				// Command gets one built from the descriptor name.
				if (button.Command == null)
				{
					button.Command = ControlsManager.StringToCommand(descriptor.Name);
				}
			}
		}

		protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			SetAutomatonId(control, descriptor.ButtonAutomationId);
		}
	}
}
