/*
 * Hands out one cached proxy to the mail indexer service, built through the injected factory from
 * the address in global settings. GetIndexingService reuses the cached proxy while it is Created,
 * Opening or Opened, and builds a fresh one once it has left those states. Dispose releases the
 * cached proxy only in those same live states.
 */
using System;
using System.ServiceModel;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.Services;

namespace OfficeSuite.Organizer.Wpf.Services
{
	public class IndexingServiceProvider : IDisposable
	{
		private readonly IGlobalSettings globalSettings;
	
		/// <summary>
		/// Maps a service address to a new proxy; it is called each time the cached proxy is
		/// rebuilt.
		/// </summary>
		private readonly Func<string, IIndexingServiceProxy> indexingServiceFactory;
	
		private IIndexingServiceProxy mailIndexerProxy;
	
		public IndexingServiceProvider(IGlobalSettings globalSettings, Func<string, IIndexingServiceProxy> indexingServiceFactory)
		{
			this.globalSettings = globalSettings;
			this.indexingServiceFactory = indexingServiceFactory;
		}
	
		public void Dispose()
		{
			if (mailIndexerProxy != null)
			{
				if (mailIndexerProxy.State == CommunicationState.Created
					|| mailIndexerProxy.State == CommunicationState.Opened
					|| mailIndexerProxy.State == CommunicationState.Opening)
				{
					mailIndexerProxy.Dispose();
				}
			}
		}
	
		public IIndexingServiceProxy GetIndexingService()
		{
			// Example: a proxy that is Faulted or Closed gets replaced here, and the old instance
			// is dropped without a Dispose call.
			if (mailIndexerProxy == null
				|| (mailIndexerProxy.State != CommunicationState.Created
					&& mailIndexerProxy.State != CommunicationState.Opened
					&& mailIndexerProxy.State != CommunicationState.Opening))
			{
				mailIndexerProxy = CreateNewProxy();
			}
			return mailIndexerProxy;
		}
	
		private IIndexingServiceProxy CreateNewProxy()
		{
			return indexingServiceFactory(globalSettings.MailIndexerServiceAddress);
		}
	}
}
