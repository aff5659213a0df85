/*
 * A WCF service contract with one operation that sends a MAPI request.
 */
using GalreRex.Mail.Ipc;
using System.ServiceModel;

namespace GalreRex.Mail.Wpf.Services
{
    [ServiceContract]
    public interface IMapiService : IService
    {
        [OperationContract]
        void SendMapiRequest(MapiRequest request);
    }
}
