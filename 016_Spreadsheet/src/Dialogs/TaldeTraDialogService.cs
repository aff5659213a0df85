/*
 * Opens the file info, settings and print dialogs as views paired with view models taken from the
 * service locator. Each override builds the view, resolves its view model, and passes both to
 * ShowDialog with a callback that does nothing with the result.
 */
using CommonServiceLocator;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Modules.Localization.Dll;
using QuareFen.Modules.Localization.Dll.Helpers;
using MiraLor.DialogServices;
using MiraLor.Dialogs.ViewModels;
using MiraLor.Dialogs.Views;
using Spreadsheet;

namespace Spreadsheet.Dialogs
{
    public class TaldeTraDialogService : CommonDialogService
    {
        public override void ShowFileInfoDialog()
        {
            FileInfoDialog dialog = new FileInfoDialog();
            // Resolved through ServiceLocator directly, where the other two use the GetInstance
            // helper.
            FileInfoDialogViewModel viewModel = ServiceLocator.Current.GetInstance<FileInfoDialogViewModel>();
            this.ShowDialog(dialog, viewModel, null, result =>
            {
                return;
            });
        }

        public override void ShowSettingsDialog()
        {
            TaldeTraSettingsDialog dialog = new TaldeTraSettingsDialog();
            var viewModel = GetInstance<TaldeTraSettingsDialogViewModel>();
            this.ShowDialog(dialog, viewModel, null, result =>
            {
                return;
            });
        }

        public override void ShowPrintDialog()
        {
            SheetsPrintDialog dialog = new SheetsPrintDialog();
            var viewModel = GetInstance<SheetsPrintDialogViewModel>();
            this.ShowDialog(dialog, viewModel, null, result =>
            {
                return;
            });
        }
    }
}
