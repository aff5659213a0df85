using Microsoft.Win32;

namespace MiraLor.Controls.CustomSaveDialog
{
    /// <summary>
    /// A save dialog that carries a control of the program's own options (e.g. ReduceFileSizeControlHost)
    /// beside the file list, at the given offset from the dialog's corner. Dialog is the save dialog that
    /// the document view model shows; the control reads and writes its option itself.
    /// </summary>
    public class CustomSaveFileDialog
    {
        public CustomSaveFileDialog(System.Windows.Forms.Control control, int left, int top)
        {
            Control = control;
            Left = left;
            Top = top;
        }

        public System.Windows.Forms.Control Control { get; }

        public int Left { get; }

        public int Top { get; }

        public SaveFileDialog Dialog { get; } = new SaveFileDialog();
    }
}
