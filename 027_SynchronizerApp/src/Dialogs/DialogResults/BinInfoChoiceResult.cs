/*
 * The two choices a bin-info dialog can return to its caller.
 */
namespace SynchronizerApp.Dialogs.DialogResults;

public enum BinInfoChoiceResult
{
    GotIt,

    OpenInWeb
}
