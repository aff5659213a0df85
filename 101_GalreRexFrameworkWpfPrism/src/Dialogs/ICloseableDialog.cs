/*
 * Extends the message box contract with a way to close the dialog from code.
 */
namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface ICloseableDialog : IDialog
    {
        void Close();
    }
}
