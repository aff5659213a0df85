/*
 * Code-behind for the onboarding multiple-plans dialog window; its constructor only loads the
 * XAML-defined layout.
 */
namespace MiraLor.Controls.Dialogs.MultiplePlans
{
	/// <summary>
	/// Interaction logic for OnboardingMultiplePlansDialog.xaml
	/// </summary>
	public partial class OnboardingMultiplePlansDialog : TileWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
	{
		public OnboardingMultiplePlansDialog()
		{
			InitializeComponent();
		}
	}
}
