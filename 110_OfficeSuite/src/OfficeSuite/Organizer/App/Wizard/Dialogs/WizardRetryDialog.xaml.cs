/*
 * Code-behind for a message box asking whether to retry. The constructor presets Cancel and the
 * Cancel button sets it again, so every way of closing except the Retry button reports Cancel.
 * GetResult returns the stored value.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
	public partial class WizardRetryDialog : MessageBoxDialog
	{
		/// <summary>
		/// Registered as IsRightButtonDefault, the wrapper's name, not the field's, and defaults to
		/// false.
		/// </summary>
		public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(WizardRetryDialog), new PropertyMetadata(false));

		private WizardRetryDialogResult retryResult;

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

		public WizardRetryDialog()
		{
			InitializeComponent();
			retryResult = WizardRetryDialogResult.Cancel;
		}

		private void RetryButton_Click(object sender, RoutedEventArgs e)
		{
			retryResult = WizardRetryDialogResult.Retry;
			Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			retryResult = WizardRetryDialogResult.Cancel;
			Close();
		}

		public override object GetResult()
		{
			return retryResult;
		}
	}
}
