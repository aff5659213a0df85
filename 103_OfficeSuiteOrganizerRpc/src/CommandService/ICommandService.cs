/*
 * Contract shared by the command pipe client and server: one asynchronous command send.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Rpc.CommandService
{
    public interface ICommandService
    {
        Task SendCommandAsync(CommandMessage commandMessage);
    }
}
