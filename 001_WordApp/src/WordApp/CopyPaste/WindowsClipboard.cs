using System.Windows;
using System.Windows.Input;

namespace WordApp.CopyPaste
{
    /// <summary>
    /// The word processor's side of the system clipboard: a change of the clipboard's content makes
    /// the paste commands ask again whether they can run, and on stop what the document copied is
    /// left on the clipboard for other programs after this one exits.
    /// </summary>
    public static class WindowsClipboard
    {
        public static void OnClipboardChange()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public static void Stop()
        {
            Clipboard.Flush();
        }
    }
}
