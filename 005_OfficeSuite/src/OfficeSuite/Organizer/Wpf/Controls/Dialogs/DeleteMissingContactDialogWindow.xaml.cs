using System.Collections.Generic;
using OfficeSuite.Organizer.Wpf.Actions;
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Controls.Dialogs
{
    public partial class DeleteMissingContactDialogWindow : MessageBoxDialog2Base
    {
        public DeleteMissingContactDialogWindow()
        {
            // Required so the base dialog picks up this window's markup.
            InitializeComponent();
            // Cancel is the result kept when the dialog is closed without a choice.
            Result = DeleteMissingContactDialogResult.Cancel;
        }

        /// <summary>
        /// The dialog's choices, Delete first (the default); the one clicked is its result, which the group's view model reads.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, object>> GetButtons()
        {
            yield return new KeyValuePair<string, object>("Delete", DeleteMissingContactDialogResult.Delete);
            yield return new KeyValuePair<string, object>("Keep", DeleteMissingContactDialogResult.Keep);
            yield return new KeyValuePair<string, object>(SharedStrings.GeneralDialog_Cancel, DeleteMissingContactDialogResult.Cancel);
        }
    }
}
