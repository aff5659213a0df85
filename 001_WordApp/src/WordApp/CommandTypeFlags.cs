using System;

namespace WordApp
{
    /// <summary>
    /// What a command does to the document, for WordDocumentViewModel.CanExecuteCommandWithFlags:
    /// a read command runs on any loaded document, a change command only where the document may be
    /// edited, a change in fill forms also in a document restricted to filling its forms, a loading
    /// command whenever no save runs, with or without a document.
    /// </summary>
    [Flags]
    public enum CommandTypeFlags
    {
        None = 0,
        ReadCommand = 1,
        ChangeCommand = 2,
        ChangeInFillForms = 4,
        LoadingCommand = 8,
        AnyCommand = ReadCommand | ChangeCommand | ChangeInFillForms | LoadingCommand
    }
}
