using System.Windows;
using Fluent;


namespace MiraLor.ResourceManagement.ControlEnhancers
{
	///<summary>
	/// It refers to Fluent.ToggleButton
	///</summary>
	internal class FluentToggleButtonEnhancer : RibbonControlEnhancerBase
	{
		internal override bool IsSuitable(DependencyObject control, string controlId)
		{
			return control is Fluent.ToggleButton;
		}

		/// <summary>
		/// The image is chosen by size, with the small icon used only when the toggle is small.
		/// </summary>
		protected override void EnhanceImage(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			ToggleButton button = control as ToggleButton;

			if (button != null)
			{
				EnhanceImageBase(button, descriptor, ToggleButton.IconProperty, ToggleButton.LargeIconProperty, button.Size == RibbonControlSize.Small);
			}
		}

		protected override void EnhanceTitle(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			ToggleButton button = control as ToggleButton;
			if (button != null)
			{
				EnhanceButtonTitleAndAcessKeys(button, descriptor, ToggleButton.HeaderProperty, ToggleButton.KeyTipProperty, button.Size == RibbonControlSize.Large);
			}
		}

		/// <summary>
		/// A command that is already bound is kept, and the descriptor name is used only to fill an
		/// empty one.
		/// </summary>
		protected override void EnhanceCommand(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			if (descriptor.FiresCommand)
			{
				ToggleButton button = control as ToggleButton;
				if (button != null)
				{
					if (button.Command == null)
					{
						button.Command = ControlsManager.StringToCommand(descriptor.Name);
					}
				}
			}
		}

		protected override void EnhanceAutomationId(DependencyObject control, RibbonControlDescriptor descriptor)
		{
			// In the XML descriptor there is OtherAutomationId and ButtonAutomationId
			// Since the toggle button can opend a panel or it can have a dropdown, it can have sereval automationIDs
			// On the other hand it can only be one id for it in the descriptor xml
			// This will get the ButtonAutomatonId if there is one, and it will get the OtherAutomationId as a backup
			string automationID = descriptor.ButtonAutomationId;

			// An empty ButtonAutomationId falls back to OtherAutomationId. If both are empty, the
			// empty value is still passed on.
			if (string.IsNullOrEmpty(automationID))
			{
				automationID = descriptor.OtherAutomationId;
			}

			SetAutomatonId(control, automationID);
		}
	}
}
