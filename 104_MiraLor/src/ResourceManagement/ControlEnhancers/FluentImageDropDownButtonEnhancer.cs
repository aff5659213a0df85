using System.Windows;
using Fluent;


namespace MiraLor.ResourceManagement.ControlEnhancers
{
	/// <summary>
	/// It referes to FluentImageDropDownButton which is created to have images as well
	/// </summary>
	internal class FluentImageDropDownButtonEnhancer : RibbonControlEnhancerBase
	{
		/// <summary>
		/// Only the FluentImageDropDownButton wrapper matches, so plain drop-down buttons are left
		/// to FluentDropDownButtonEnhancer.
		/// </summary>
		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is ControlWrappers.FluentImageDropDownButton;
		}

		protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			ControlWrappers.FluentImageDropDownButton button = control as ControlWrappers.FluentImageDropDownButton;
			if (button != null)
			{
				// Button's icon properties are used here and not DropDownButton's, so the image
				// goes to the properties Button registers.
				this.EnhanceImageBase(control, descriptor, Button.IconProperty, Button.LargeIconProperty, button.Size == RibbonControlSize.Small);
			}
		}

		/// <summary>
		/// The header set in markup stays as it is.
		/// </summary>
		protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			// The header is not changed here
			return;
		}

		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			// There is no Command on this button - it will not fire
			// It has OnClick event logic
			return;
		}

		/// <summary>
		/// Only ButtonAutomationId is used here, with no fallback, so an empty value is passed
		/// through unchanged.
		/// </summary>
		protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			SetAutomatonId(control, descriptor.ButtonAutomationId);
		}
	}
}
