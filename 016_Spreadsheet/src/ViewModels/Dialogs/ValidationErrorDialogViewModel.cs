namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The data validation error that the engine shows when a typed value breaks a cell's rule: its title, its
    /// message and the value that failed; CancelChanges is the answer handed back to the engine (Cancel undoes the
    /// value, OK keeps it).
    /// </summary>
    public class ValidationErrorDialogViewModel
    {
        public ValidationErrorDialogViewModel(int errorType, string title, string message, string failedText)
        {
            ErrorType = errorType;
            Title = title;
            Message = message;
            FailedText = failedText;
        }

        /// <summary>The rule's error style, as the engine numbers it.</summary>
        public int ErrorType { get; }

        public string Title { get; }

        public string Message { get; }

        public string FailedText { get; }

        public bool CancelChanges { get; set; } = true;
    }
}
