/*
 * A three-button message dialog for the account wizard offering Retry, Need help and Cancel. Its
 * Result holds the value paired with the clicked button and starts as Cancel.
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
    public partial class WizardHelpDialog : MessageBoxDialog2Base
    {
        /// <summary>
        /// Registered under the name IsRightButtonDefault, not the field's name, so XAML bindings
        /// and styles refer to IsRightButtonDefault; the default value is false.
        /// </summary>
        public static readonly DependencyProperty IsOkDefaultProperty = DependencyProperty.Register("IsRightButtonDefault", typeof(bool), typeof(WizardHelpDialog), new PropertyMetadata(false));

        public WizardHelpDialog()
        {
            InitializeComponent();
            // Set before any button is clicked, so Cancel is the result unless a click replaces
            // it.
            Result = WizardHelpDialogResult.Cancel;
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
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Retry, WizardHelpDialogResult.Retry);
            // This label is a literal string, while Retry and Cancel take theirs from
            // SharedStrings.
            yield return new KeyValuePair<string, object>("Need help", WizardHelpDialogResult.NeedHelp);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, WizardHelpDialogResult.Cancel);
        }
    }
}
