/*
 * Lets one process ask another to exit. The host side wraps a ManualResetEvent passed in by the
 * caller, and a client calling SignalExit through the proxy sets it, releasing any thread that
 * waits on that event.
 */
namespace OfficeSuite.Ipc.Services
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    /// <summary>
    /// Sets the process exit trigger when a client signals exit.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = true, InstanceContextMode = InstanceContextMode.Single)]
    public class ProcessControlService : IProcessControlService
    {
        /// <summary>
        /// This must be the same event instance the exit logic waits on.
        /// </summary>
        private readonly ManualResetEvent processExitTrigger;

        public ProcessControlService(ManualResetEvent processExitTrigger)
        {
            this.processExitTrigger = processExitTrigger;
        }

        public void SignalExit()
        {
            // A manual-reset event stays signaled, so repeated calls change nothing and late
            // waiters also proceed.
            this.processExitTrigger.Set();
        }
    }

    /// <summary>
    /// Client proxy for <see cref="ProcessControlService"/>.
    /// </summary>
    public class ProcessControlServiceProxy : ClientBase<IProcessControlService>
    {
        public ProcessControlServiceProxy(string serviceAddress)
            : base(new System.ServiceModel.Description.ServiceEndpoint(
                System.ServiceModel.Description.ContractDescription.GetContract(typeof(IProcessControlService)),
                new UnboundedNetNamedBinding(),
                new System.ServiceModel.EndpointAddress(serviceAddress)))
        {
            // With a 200 ms operation timeout, a call to a stuck or absent server fails quickly
            // with a timeout instead of blocking.
            this.InnerChannel.OperationTimeout = TimeSpan.FromMilliseconds(200);
        }

        public void SignalExit()
        {
            this.Channel.SignalExit();
        }
    }

    [ServiceContract]
    public interface IProcessControlService : IService
    {
        [OperationContract]
        void SignalExit();
    }
}
