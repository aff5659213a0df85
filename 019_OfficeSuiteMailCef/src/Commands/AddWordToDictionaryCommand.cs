/*
 * WPF command that can always run and passes its parameter to the editor's add-word-to-dictionary
 * routine.
 */
using System.Windows.Input;

namespace OfficeSuite.Mail.Cef.Commands;

public class AddWordToDictionaryCommand : ICommand
{
    private readonly HtmlEditor htmlEditor;

    public AddWordToDictionaryCommand(HtmlEditor htmlEditor)
    {
        this.htmlEditor = htmlEditor;
    }

    #region Implementation of ICommand

    public event EventHandler? CanExecuteChanged;
    public bool CanExecute(object? parameter)
    {
        return true;
    }

    public void Execute(object? parameter)
    {
        // A parameter that is not a string reaches the editor as null through the as cast, instead
        // of throwing.
        htmlEditor.ExecuteAddWordToDictionary(parameter as string);
    }

    #endregion
}
