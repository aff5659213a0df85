/*
 * Code-behind for a message box offering manual setup or another attempt. The result is Cancel
 * until the Manual Setup or Retry button stores its choice and closes the dialog, so closing it
 * any other way reports Cancel. GetResult returns the stored value.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
	public partial class WizardManualSetupRetryDialog : MessageBoxDialog
	{
		/// <summary>
		/// Registered as IsRightButtonDefault, the wrapper's name, not the field's, and defaults to
		/// false.
		/// </summary>
		public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(WizardManualSetupRetryDialog), new PropertyMetadata(false));

		private WizardManualSetupRetryDialogResult needsHelp;

		public bool IsRightButtonDefault
		{
			get
			{
				return (bool)GetValue(IsOkDefaultProperty);
			}
			set
			{
				SetValue(IsOkDefaultProperty, value);
			}
		}

		public WizardManualSetupRetryDialog()
		{
			InitializeComponent();
			needsHelp = WizardManualSetupRetryDialogResult.Cancel;
		}

		private void ManualSetupButton_Click(object sender, RoutedEventArgs e)
		{
			needsHelp = WizardManualSetupRetryDialogResult.ManualSetup;
			Close();
		}

		private void RetryButton_Click(object sender, RoutedEventArgs e)
		{
			needsHelp = WizardManualSetupRetryDialogResult.Retry;
			Close();
		}

		public override object GetResult()
		{
			return needsHelp;
		}
	}
}
