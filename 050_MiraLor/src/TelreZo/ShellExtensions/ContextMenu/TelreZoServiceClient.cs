/*
 * Acts as a WCF proxy whose endpoint is built entirely in code from the contract description, a
 * default named-pipe binding and the given configuration's FullAddress; each method forwards to
 * the channel.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using MiraLor.WCF;
using MiraLor.WCF.DataContracts;

namespace TelreZo.ShellExtensions.ContextMenu
{
    public class TelreZoServiceClient : ClientBase<ITelreZoService>
    {
        public TelreZoServiceClient(IServiceConguration config)
            : base(new ServiceEndpoint(ContractDescription.GetContract(typeof(ITelreZoService)),
                       new NetNamedPipeBinding(), new EndpointAddress(config.FullAddress)))
        {
        }

        public string GetRootFolder()
        {
            return Channel.GetRootFolder();
        }

        public string Localize(string key)
        {
            return Channel.Localize(key);
        }

        /// <summary>
        /// One-way, so this returns once the message is sent, not after the service handles it.
        /// </summary>
        public void Send(FileInfoNotification notification)
        {
            Channel.Send(notification);
        }
    }
}
