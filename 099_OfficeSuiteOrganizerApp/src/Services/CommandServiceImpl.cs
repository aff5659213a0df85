/*
 * Handles an incoming command by bringing the active window forward for the default mail account,
 * passing along the command's items.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Rpc.CommandService;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Services;

internal class CommandServiceImpl : ICommandService
{
    private readonly IWindowsManager windowManager;
    private readonly IMailApplication application;

    public CommandServiceImpl(IWindowsManager windowManager, IMailApplication application)
    {
        this.windowManager = windowManager;
        this.application = application;
    }

    public Task SendCommandAsync(CommandMessage commandMessage)
    {
        // With no default account, null is passed on as the account.
        var account = application.DefaultAccount != null ? application.GetMailAccount(application.DefaultAccount) : null;
        
        // Activation is queued on the UI dispatcher and not awaited, so the returned task
        // completes without waiting for the window to be activated.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            windowManager.ActivateActiveWindow(account, commandMessage.Items.ToArray<string>());
        });

        return Task.CompletedTask;
    }
}
