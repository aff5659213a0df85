/*
 * Client proxy that sends a MapiRequest to an IMapiService at a given address.
 */
using System.ServiceModel;
using OfficeSuite.Ipc;

namespace OfficeSuite.Mail.Wpf.Services
{
    public class MapiServiceProxy : ClientBase<IMapiService>
    {
        /// <summary>
        /// The endpoint is built in code from the contract, the named binding and the address.
        /// </summary>
        public MapiServiceProxy(string servicesAddress) : base(new System.ServiceModel.Description.ServiceEndpoint(System.ServiceModel.Description.ContractDescription.GetContract(typeof(IMapiService)), new UnboundedNetNamedBinding(), new EndpointAddress(servicesAddress))) { }

        public void SendMapiRequest(MapiRequest request)
        {
            Channel.SendMapiRequest(request);
        }
    }
}
