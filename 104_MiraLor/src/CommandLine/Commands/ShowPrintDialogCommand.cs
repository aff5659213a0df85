/*
 * Startup command that opens the print dialog through the window view model's own command, so the
 * view model's enablement rules still decide whether the dialog opens.
 */
using System.Threading.Tasks;
using MiraLor.ViewModels;

namespace MiraLor.CommandLine.Commands
{
    internal class ShowPrintDialogCommand: IStartupCommand
    {
        private readonly OfficeWindowViewModel windowViewModel;

        public ShowPrintDialogCommand(OfficeWindowViewModel windowViewModel)
        {
            this.windowViewModel = windowViewModel;
        }

        public Task Execute()
        {
            // When CanExecute is false the request is skipped without any notice.
            if (windowViewModel.OpenPrintDialogCommand.CanExecute(null))
            {
                windowViewModel.OpenPrintDialogCommand.Execute(null);
            }

            return Task.CompletedTask;
        }
    }
}
