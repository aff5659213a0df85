/*
 * Parameterless void delegate for undo or redo notifications, and it carries no data.
 */
namespace MiraLor.ViewModels
{
    public delegate void UndoRedoEventHandler();
}
