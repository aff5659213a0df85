using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Actions;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class MissingContactDialogWindow : MessageBoxDialog2Base
    {
        public MissingContactDialogWindow()
        {
            // Applies the markup declared for this dialog before first use.
            InitializeComponent();
            // Cancel is the result kept when the dialog is closed without a choice.
            Result = MissingContactDialogResult.Cancel;
        }

        /// <summary>
        /// The dialog's choices, Add to address book first (the default); the one clicked is its result, which the group's view models read.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            yield return new KeyValuePair<string, object>("Add to address book", MissingContactDialogResult.AddToAddressbook);
            yield return new KeyValuePair<string, object>("Remove from group", MissingContactDialogResult.RemoveContact);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, MissingContactDialogResult.Cancel);
        }
    }
}
