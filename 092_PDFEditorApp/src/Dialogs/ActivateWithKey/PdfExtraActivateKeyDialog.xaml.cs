/*
 * Code-behind for the key activation wizard dialog; it only loads its XAML.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;

namespace PDFEditorApp.Dialogs.ActivateWithKey
{
  public partial class PdfExtraActivateKeyDialog : WizardDialogBase
  {
    public PdfExtraActivateKeyDialog()
    {
      InitializeComponent();
    }
  }
}
