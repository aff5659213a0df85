/*
 * Declares the WCF service contract, with one operation that takes a MAPI request.
 */
using System.ServiceModel;
using OfficeSuite.Ipc;

namespace OfficeSuite.Mail.Wpf.Services
{
	[ServiceContract()]
	public interface IMapiService : IService
	{
		[OperationContract()]
		void SendMapiRequest(MapiRequest request);
	}
}
