/*
 * Defines a serializable request that carries an array of string arguments, and a WCF client that
 * sends it to an IMapiService endpoint. The client talks over a named pipe with security mode
 * None, at an address built from ServiceManager.BaseAddress, a slash and the caller's address.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace GalreRex.Mail.Wpf.Services
{
    [DataContract]
    public class MapiRequest
    {
        [DataMember]
        public string[] Arguments { get; set; }
    }

    public class MapiServiceProxy : ClientBase<IMapiService>
    {
        /// <summary>
        /// The endpoint is built here, so no configuration file entry is needed; for example,
        /// address "x" becomes BaseAddress + "/x".
        /// </summary>
        public MapiServiceProxy(string address)
            : base(
                new ServiceEndpoint(
                    ContractDescription.GetContract(typeof(IMapiService)),
                    new NetNamedPipeBinding(NetNamedPipeSecurityMode.None),
                    new EndpointAddress(String.Concat(GalreRex.Mail.Ipc.ServiceManager.BaseAddress, '/', address))))
        { }

        public void SendMapiRequest(MapiRequest request)
        {
            Channel.SendMapiRequest(request);
        }
    }
}
