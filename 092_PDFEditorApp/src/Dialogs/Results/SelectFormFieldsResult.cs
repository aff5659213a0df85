/*
 * Result of picking form fields. It is either a cancellation or a confirmed list of field names.
 */
using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.Results;

public class SelectFormFieldsResult : IDialogResult
{
    public SelectFormFieldsResult(bool isCancelled = true)
    {
        IsCancelled = isCancelled;
    }

    /// <summary>
    /// The names are copied into a new list. Through the other constructor, SelectedFields stays
    /// null.
    /// </summary>
    public SelectFormFieldsResult(IEnumerable<string> selectedFields)
    {
        IsCancelled = false;
        SelectedFields = new List<string>(selectedFields);
    }

    public IEnumerable<string> SelectedFields { get; }

    public bool IsCancelled { get; }
}
