/*
 * A two-button message dialog for the account wizard offering Retry and Cancel. Its Result holds
 * the enum value paired with the clicked button and starts as Cancel.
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
    public partial class WizardRetryDialog : MessageBoxDialog2Base
    {
        /// <summary>
        /// Registered under the name IsRightButtonDefault, not the field's name, so XAML bindings
        /// and styles refer to IsRightButtonDefault; the default value is false.
        /// </summary>
        public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(WizardRetryDialog), new PropertyMetadata(false));
        
        WizardRetryDialogResult retryResult;

        public WizardRetryDialog()
        {
            InitializeComponent();
            // Set before any button is clicked, so Cancel is the result unless a click replaces
            // it.
            Result = WizardRetryDialogResult.Cancel;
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
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Retry, WizardRetryDialogResult.Retry);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, WizardRetryDialogResult.Cancel);
        }
    }
}
