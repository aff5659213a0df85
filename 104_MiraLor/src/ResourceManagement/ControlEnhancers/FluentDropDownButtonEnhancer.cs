/*
 * Fits a Fluent.DropDownButton to a ribbon descriptor. Image and title go through the base helpers
 * using the drop-down's own Icon, LargeIcon, Header and KeyTip properties. No command is assigned,
 * and the button automation id is applied.
 */
using System.Windows;
using Fluent;


namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It referes to Fluent.DropDownButton
	/// </summary>
	internal class FluentDropDownButtonEnhancer : RibbonControlEnhancerBase
	{
		#region Enhancers


		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is DropDownButton;
		}


		/// <summary>
		/// Subclasses can override this no-op. DynamicFluentSplitButtonEnhancer does so to assign a
		/// command.
		/// </summary>
		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			// it can't have a command, it has OnClick which is overwriten in code behind
			return;
		}

		protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			DropDownButton button = control as DropDownButton;

			// A failed cast leaves the control unchanged.
			if (button != null)
			{
				// Passes true for a Small button, so the small-size case is chosen from the
				// button's current Size.
				this.EnhanceImageBase(control, descriptor, DropDownButton.IconProperty, DropDownButton.LargeIconProperty, button.Size == RibbonControlSize.Small);
			}
		}

		protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			DropDownButton button = control as DropDownButton;
			if (button != null)
			{
				// Here the flag is true for a Large button, unlike the image call.
				EnhanceButtonTitleAndAcessKeys(button, descriptor, DropDownButton.HeaderProperty, DropDownButton.KeyTipProperty, button.Size == RibbonControlSize.Large);
			}
		}

		protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			SetAutomatonId(control, descriptor.ButtonAutomationId);
		}
		#endregion
	}
}
