/*
 * Declares file dialogs: opening returns a sequence of strings, so several picks fit, while saving
 * returns one string.
 */
namespace GalreRex.Mail.Wpf.Utils
{
    using System.Collections.Generic;

    public interface IInputOutputService
    {
        IEnumerable<string> OpenFileDialog(string defaultPath, string title);

        string SaveFileDialog(string defaultPath, string fileName, string title);
    }
}
