/*
 * A three-button message dialog for the account wizard offering Retry, Manual setup and Cancel.
 * Its Result holds the enum value paired with the clicked button and starts as Cancel.
 */
using System.Collections.Generic;
using QuareFen.Localization.Resources;
using QuareFen.Monetization;
using QuareFen.Windows;
using QuareFen.Wpf;
using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
    public partial class WizardManualSetupRetryDialog : MessageBoxDialog2Base
    {
        /// <summary>
        /// Registered under the name IsRightButtonDefault rather than the field's name, so XAML
        /// bindings and styles must use IsRightButtonDefault; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(WizardManualSetupRetryDialog), new PropertyMetadata(false));

        public WizardManualSetupRetryDialog()
        {
            InitializeComponent();
            // Set before any button is clicked, so Cancel is the result unless a click replaces
            // it.
            Result = WizardManualSetupRetryDialogResult.Cancel;
        }

        public bool IsRightButtonDefault
        {
            get { return (bool)GetValue(IsOkDefaultProperty); }
            set { SetValue(IsOkDefaultProperty, value); }
        }

        /// <summary>
        /// The dialog's choices, Retry first (the default); the one clicked is its result.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Retry, WizardManualSetupRetryDialogResult.Retry);
            // The Manual setup label is a literal string, while Retry and Cancel are taken from
            // SharedStrings.
            yield return new KeyValuePair<string, object>("Manual setup", WizardManualSetupRetryDialogResult.ManualSetup);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, WizardManualSetupRetryDialogResult.Cancel);
        }
    }
}
