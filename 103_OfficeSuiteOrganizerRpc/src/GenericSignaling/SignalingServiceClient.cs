/*
 * Sends a payload-free signal to a signaling server whose pipe name the caller chooses instead of
 * a fixed constant.
 */
using System.Threading.Tasks;
using QuareFen.Ipc;

namespace OfficeSuite.Organizer.Rpc.GenericSignaling
{
    public class SignalingServiceClient : PipeClientBase<ISignalingService>, ISignalingService
    {
        /// <summary>
        /// The caller must pass the same pipe name as the matching server, or the resolved per-user
        /// names differ.
        /// </summary>
        public SignalingServiceClient(string pipeName, IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider.GetUserPipeName(pipeName), new CompositeSerializer())
        {
            // no-op
        }
        
        public Task SendSignalAsync()
        {
            return InvokeAsync(service => service.SendSignalAsync());
        }
    }
}
