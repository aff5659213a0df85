/*
 * Indeterminate progress dialog that removes its first Close command binding and adds a binding
 * for NotACommand in its place.
 */
using System.Windows.Input;
using MiraLor.Controls.Dialogs;

namespace PDFEditorApp.NewFile.Dialogs;

class CreateFileFromImageProgressDialog : IndeterminateProgressDialog
{
    public CreateFileFromImageProgressDialog() : base()
    {
        foreach (CommandBinding commandBinding in CommandBindings)
        {
            if (commandBinding.Command.Equals(ApplicationCommands.Close))
            {
                CommandBindings.Remove(commandBinding);
                break;
            }
        }

        CommandBinding cb = new CommandBinding(ApplicationCommands.NotACommand);
        CommandBindings.Add(cb);
    }
}
