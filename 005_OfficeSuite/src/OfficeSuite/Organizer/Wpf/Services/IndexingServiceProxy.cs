/*
 * WCF client for the indexing service that forwards a string request and returns the string reply,
 * opening its channel on demand before each call.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using OfficeSuite.Ipc;
using OfficeSuite.Mail.Indexer.Contacts;

namespace OfficeSuite.Organizer.Wpf.Services
{
	public class IndexingServiceProxy : ClientBase<IIndexingService>, IIndexingServiceProxy, IDisposable
	{
		/// <summary>
		/// AlwaysOn shares the cached ChannelFactory across instances, so rebuilding a proxy does
		/// not rebuild the factory.
		/// </summary>
		static IndexingServiceProxy()
		{
			CacheSetting = CacheSetting.AlwaysOn;
		}
	
		public IndexingServiceProxy(string serviceAddress)
			: base(new ServiceEndpoint(
				ContractDescription.GetContract(typeof(IIndexingService)),
				new UnboundedNetNamedBinding(),
				new EndpointAddress(serviceAddress)))
		{
		}
	
		public string ProcessRequest(string request)
		{
			OpenChannel();
			if (State != CommunicationState.Opened)
			{
				throw new InvalidOperationException(string.Format("Communication channel state is not opened. State={0}", State));
			}
			return Channel.ProcessRequest(request);
		}
	
		/// <summary>
		/// Polls every 10 ms until Opened, calling Open only when no open is already under way; the
		/// loop has no timeout of its own.
		/// </summary>
		private void OpenChannel()
		{
			while (!State.Equals(CommunicationState.Opened))
			{
				if (!State.Equals(CommunicationState.Opening))
				{
					Open();
				}
				Thread.Sleep(10);
			}
		}
	}
}
