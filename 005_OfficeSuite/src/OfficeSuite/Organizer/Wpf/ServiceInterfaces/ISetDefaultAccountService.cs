/*
 * Makes a mail account the default asynchronously, using an interaction request that yields a
 * message box result.
 */
using OfficeSuite.Mail.Core;
using QuareFen.Wpf.InteractionRequest;
using QuareFen.Wpf.Dialogs;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ISetDefaultAccountService
    {
        Task SetDefault(IMailAccount account, InteractionRequest<Notification, MessageBoxResult> interaction);        
    }
}
