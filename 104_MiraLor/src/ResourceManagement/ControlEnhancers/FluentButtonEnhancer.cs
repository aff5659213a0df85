/*
 * Fits a Fluent.Button to a ribbon descriptor. It passes the Fluent icon, header and key tip
 * properties, together with the button's size, to the base helpers. It gives the button a command
 * only when none is set, and applies the button automation id.
 */
using System.Windows;

using Fluent;

using QuareFen.Wpf.Controls.Behaviors;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It refers to Fluent.Button
	/// </summary>
	internal class FluentButtonEnhancer : RibbonControlEnhancerBase
	{
		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is Button;
		}

		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (descriptor.FiresCommand)
			{
				// A control that is not a Button is passed over without error.
				if (control is Button button)
				{
					// An existing command is kept. The descriptor name is used only when Command
					// is null.
					if (button.Command == null)
					{
						button.Command = ControlsManager.StringToCommand(descriptor.Name);
					}
				}
			}
		}

		protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (control is Button button)
			{
				// The flag passed here is true for a Small button, while the title call below
				// passes true for a Large one.
				EnhanceImageBase(control, descriptor, Button.IconProperty, Button.LargeIconProperty, button.Size == RibbonControlSize.Small);
			}
		}

		protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (control is Button button)
			{
				EnhanceButtonTitleAndAcessKeys(
					control,
					descriptor,
					Button.HeaderProperty,
					Button.KeyTipProperty,
					button.Size == RibbonControlSize.Large);
			}
		}

		protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			SetAutomatonId(control, descriptor.ButtonAutomationId);
		}
	}
}
