using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Actions;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class HelpDialogWindow : MessageBoxDialog2Base
    {
        public HelpDialogWindow()
        {
            // Loads the XAML part; skipping it leaves the window empty.
            InitializeComponent();
            // Cancel is the result kept when the dialog is closed without a choice.
            Result = HelpDialogResult.Cancel;
        }

        /// <summary>
        /// The dialog's choices, Help first (the default); the one clicked is its result, which its callers read (Help opens the help page).
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            yield return new KeyValuePair<string, object>("Help", HelpDialogResult.Help);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, HelpDialogResult.Cancel);
        }
    }
}
