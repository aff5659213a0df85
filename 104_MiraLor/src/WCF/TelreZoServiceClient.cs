/*
 * Wraps ITelreZoService in a ClientBase proxy that reaches the service over a named pipe at a
 * configured address, with each method forwarding its arguments to the channel and returning its
 * result unchanged.
 */
using MiraLor.WCF.DataContracts;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace MiraLor.WCF
{
    public class TelreZoServiceClient : ClientBase<ITelreZoService>
    { 
        /// <summary>
        /// The endpoint is built in code from the contract description, a default
        /// NetNamedPipeBinding and config.FullAddress.
        /// </summary>
        public TelreZoServiceClient(IServiceConguration config)
            :base(new ServiceEndpoint(
            ContractDescription.GetContract(typeof(ITelreZoService))
            , new NetNamedPipeBinding(), new EndpointAddress(config.FullAddress)))
        { }

        public void Send(FileInfoNotification notification)
        {
            // Because Send is one-way, this returns once the message is handed to the channel.
            Channel.Send(notification);
        }
        public SyncedFile GetSyncedFileByPath(string account, string filePath)
        {
            return Channel.GetSyncedFileByPath(account, filePath);
        }

        public SyncedFile GetSyncedFileByKey(string account, string key)
        {
            return Channel.GetSyncedFileByKey(account, key);
        }

        public Profile GetUserData()
        {
            return Channel.GetUserData();
        }

        public bool IsSyncPaused()
        {
            return Channel.IsSyncPaused();
        }
    }
}
