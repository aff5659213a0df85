/*
 * Answers the signaling call by setting a ManualResetEvent shared with the constructor's caller,
 * releasing any thread waiting on it.
 */
using OfficeSuite.Organizer.Rpc.GenericSignaling;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer
{
    internal class SignalingServiceImpl : ISignalingService
    {
        private readonly ManualResetEvent processExitTrigger;

        public SignalingServiceImpl(ManualResetEvent processExitTrigger)
        {
            this.processExitTrigger = processExitTrigger;
        }

        public Task SendSignalAsync()
        {
            // A manual-reset event stays set, so repeated signals change nothing; the call
            // completes synchronously.
            processExitTrigger.Set();
            return Task.CompletedTask;
        }
    }
}
