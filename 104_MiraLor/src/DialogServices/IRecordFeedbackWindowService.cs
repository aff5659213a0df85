/*
 * Window service for record feedback. ShowRecordFeedbackWindow opens a window for the given view
 * model and parameters and returns that Window to the caller. ShowSendProgress displays progress
 * for an OperationViewModel.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.ViewModels;

namespace MiraLor.DialogServices
{
    public interface IRecordFeedbackWindowService
    {
        System.Windows.Window ShowRecordFeedbackWindow(
            RecordFeedbackViewModel viewModel,
            IDialogParameters       parameters);

        void ShowSendProgress(
            OperationViewModel operation);
    }
}
