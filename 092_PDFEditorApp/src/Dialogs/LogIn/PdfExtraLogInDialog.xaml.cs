using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;
using MiraLor.DialogServices.DependencyInjection;
using MiraLor.DI;
using PDFCommon.ServiceLocation;
using PDFEditorApp.Controls.PdfExtraSecurity;
using QuareFen.ApplicationsCommon;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.Dialogs.LogIn
{
  public partial class PdfExtraLogInDialog : WizardDialogBase, IDialogWindow
  {
    public PdfExtraLogInDialog()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Stores the answer in IsCancel as well, so a close that is allowed counts as a cancel;
    /// without a view model in DataContext closing is always allowed.
    /// </summary>
    protected override bool CanClose()
    {
      return IsCancel = CanCloseDialog();
    }
    private bool CanCloseDialog() => (DataContext as PdfExtraLogInDialogViewModel)?.CanClose() ?? true;
  }
}
