/*
 * Forwards command messages over a pipe to the command service, passing each call to the base
 * class's InvokeAsync.
 */
using System.Threading.Tasks;
using QuareFen.Ipc;

namespace OfficeSuite.Organizer.Rpc.CommandService
{
    public class CommandServiceClient : PipeClientBase<ICommandService>, ICommandService
    {
        /// <summary>
        /// Uses the server's host name and serializer factory, so both ends agree on pipe name and
        /// encoding.
        /// </summary>
        public CommandServiceClient(IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider.GetUserPipeName(CommandServiceServer.HostName), CommandServiceServer.CreateMessageSerializer())
        {
            // no-op
        }
        
        public Task SendCommandAsync(CommandMessage commandMessage)
        {
            return InvokeAsync(service => service.SendCommandAsync(commandMessage));
        }
    }
}
