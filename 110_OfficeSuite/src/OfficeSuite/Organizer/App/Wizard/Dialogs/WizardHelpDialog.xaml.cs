/*
 * Code-behind for a message box offering help or another attempt. The result is Cancel until the
 * Help or Retry button stores its choice and closes the dialog, so closing it any other way
 * reports Cancel. GetResult returns the stored value.
 */
using System.Windows;
using QuareFen.Wpf.Dialogs;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
	public partial class WizardHelpDialog : MessageBoxDialog
	{
		/// <summary>
		/// Registered as IsRightButtonDefault, the wrapper's name, not the field's, and defaults to
		/// false.
		/// </summary>
		public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(WizardHelpDialog), new PropertyMetadata(false));

		private WizardHelpDialogResult needsHelp;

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

		public WizardHelpDialog()
		{
			InitializeComponent();
			needsHelp = WizardHelpDialogResult.Cancel;
		}

		private void HelpButton_Click(object sender, RoutedEventArgs e)
		{
			needsHelp = WizardHelpDialogResult.NeedHelp;
			Close();
		}

		private void RetryButton_Click(object sender, RoutedEventArgs e)
		{
			needsHelp = WizardHelpDialogResult.Retry;
			Close();
		}

		public override object GetResult()
		{
			return needsHelp;
		}
	}
}
