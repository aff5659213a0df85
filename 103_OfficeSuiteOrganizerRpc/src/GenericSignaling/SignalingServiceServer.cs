/*
 * Hosts a signaling service on a per-user pipe named by the caller, so each distinct name gives a
 * separate signal channel.
 */
using System;
using QuareFen.Ipc;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Rpc.GenericSignaling
{
    public class SignalingServiceServer : PipeServerBase<ISignalingService>
    {
        /// <summary>
        /// Uses the parameterless CompositeSerializer, just as SignalingServiceClient does.
        /// </summary>
        public SignalingServiceServer(string pipeServerName, Func<ISignalingService> serverImplFactory,
            ILogger logger, IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider.GetUserPipeName(pipeServerName), serverImplFactory, new CompositeSerializer(), logger)
        {
            // no-op
        }
    }
}
