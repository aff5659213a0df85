/*
 * Startup command that opens the AI announcement dialog through the dialog service, passing the
 * toast trigger source as the user trigger so analytics can record where the showing came from.
 */
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices;
using MiraLor.Utils.Analytics;
using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands;

internal class ShowAIFreeAnnouncementCommand : IStartupCommand
{
    private readonly IDialogsService dialogsService;

    public ShowAIFreeAnnouncementCommand(IDialogsService dialogsService)
    {
        this.dialogsService = dialogsService;
    }

    public Task Execute()
    {
        dialogsService.ShowAIAnnouncementDialog(new AIAnnouncementDialogParameters(TriggeredBySource.toast.ToString()));
        return Task.CompletedTask;
    }
}
