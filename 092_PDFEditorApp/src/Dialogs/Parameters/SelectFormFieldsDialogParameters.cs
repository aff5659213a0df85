/*
 * Gives the form-field selection dialog the fields it can offer and those already selected. Both
 * sequences are stored as given and are not enumerated here.
 */
using QuareFen.Framework.Wpf.DialogService;
using System.Collections.Generic;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class SelectFormFieldsDialogParameters : IDialogParameters
    {
        public SelectFormFieldsDialogParameters(IEnumerable<string> availableFields, IEnumerable<string> selectedFields)
        {
            AvailableFields = availableFields;
            SelectedFields = selectedFields;
        }

        public IEnumerable<string> AvailableFields { get; }
        public IEnumerable<string> SelectedFields { get; }
    }
}
