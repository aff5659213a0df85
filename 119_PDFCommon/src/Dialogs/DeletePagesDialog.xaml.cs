using System.Windows;
using MiraLor;
using MiraLor.MSValidation;
using QuareFen.Framework.Wpf;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.Dialogs
{
    /// <summary>
    /// Pages to delete dialog
    /// </summary>
    public partial class DeletePagesDialog : ValidatedDialogWindowBase
    {
        /// <summary>
        /// Create a delete page dialog window
        /// </summary>
        public DeletePagesDialog()
        {
            // Named elements exist only after this call, so the validator must be created
            // afterwards.
            InitializeComponent();

            //
            // let the dialog itself validate its contents
            //
            this.DialogValidator = new ModalDialogValidator(this);
            // The page selection's OK (OkCommand) validates through the dialog's validator.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is PDFCommon.ViewModels.PageSelectionViewModel viewModel)
                    viewModel.Validator = DialogValidator;
            };
        }
    }

    /// <summary>
    /// Extract pages dialog
    /// </summary>
    public partial class ExtractPagesDialog : ValidatedDialogWindowBase
    {
        /// <summary>
        /// Create an extract pages dialog window
        /// </summary>
        public ExtractPagesDialog()
        {
            // The same setup as the delete dialog; the validator must still come after
            // InitializeComponent.
            InitializeComponent();

            //
            // let the dialog itself validate its contents
            //
            this.DialogValidator = new ModalDialogValidator(this);
            // The page selection's OK (OkCommand) validates through the dialog's validator.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is PDFCommon.ViewModels.PageSelectionViewModel viewModel)
                    viewModel.Validator = DialogValidator;
            };
        }
    }
}
