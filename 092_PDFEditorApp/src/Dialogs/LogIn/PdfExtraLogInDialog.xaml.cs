using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;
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
    /// The close button closes the dialog only when the view model allows it; without a view model
    /// in DataContext closing is always allowed.
    /// </summary>
    protected override void OnCloseClicked()
    {
      if (CanCloseDialog())
      {
        base.OnCloseClicked();
      }
    }
    private bool CanCloseDialog() => (DataContext as PdfExtraLogInDialogViewModel)?.CanClose() ?? true;
  }
}
