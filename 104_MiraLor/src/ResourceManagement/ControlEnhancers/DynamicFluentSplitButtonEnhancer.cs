/*
 * Handles FluentDynamicSplitButton by reusing the drop-down enhancer's image, title and
 * automation-id handling. Unlike its parent, it also gives the split button a command.
 */
using System.Windows;
using Fluent;

using MiraLor.ResourceManagement.ControlWrappers;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It refers to FluentDynamicSplitButton
	/// </summary>
	internal class DynamicFluentSplitButtonEnhancer : FluentDropDownButtonEnhancer
	{
		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is FluentDynamicSplitButton;
		}

		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (descriptor.FiresCommand)
			{
				SplitButton button = control as FluentDynamicSplitButton;
				// This replaces any existing Command whenever the descriptor fires a command.
				button.Command = ControlsManager.StringToCommand(descriptor.Name);
			}
		}
	}
}
