using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;
using MiraLor.DialogServices.DependencyInjection;
using MiraLor.DI;
using PDFCommon.ServiceLocation;
using PDFEditorApp.Controls.PdfExtraSecurity;
using QuareFen.ApplicationsCommon;

namespace PDFEditorApp.Dialogs.ActivateWithKey
{
  public partial class PdfExtraActivateKeyDialog : WizardDialogBase
  {
    /// <summary>
    /// Has no behaviour of its own; everything comes from WizardDialogBase and the XAML.
    /// </summary>
    public PdfExtraActivateKeyDialog()
    {
      InitializeComponent();
    }
  }
}
