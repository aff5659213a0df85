/*
 * Hands out one cached indexing service proxy, which the injected factory builds from the
 * configured mail indexer address. GetIndexingService rebuilds the proxy when none exists or when
 * its state is not Created, Opening or Opened (for example Faulted or Closed). Dispose releases
 * the proxy only while it is in one of those three states.
 */
using OfficeSuite.Organizer.Configuration;
using System;
using System.ServiceModel;

namespace OfficeSuite.Mail.Core.Indexing;

public class MailIndexingServiceProvider : IDisposable
{
    private readonly IGlobalSettings globalSettings;

    private readonly Func<string, IIndexingServiceProxy> indexingServiceFactory;

    private IIndexingServiceProxy mailIndexerProxy;

    public MailIndexingServiceProvider(IGlobalSettings globalSettings, Func<string, IIndexingServiceProxy> indexingServiceFactory)
    {
        this.globalSettings = globalSettings;
        this.indexingServiceFactory = indexingServiceFactory;
    }

    public void Dispose()
    {
        if (mailIndexerProxy != null &&
            (mailIndexerProxy.State == CommunicationState.Created ||
            mailIndexerProxy.State == CommunicationState.Opened ||
            mailIndexerProxy.State == CommunicationState.Opening))
        {
            mailIndexerProxy.Dispose();
        }
    }
    public IIndexingServiceProxy GetIndexingService()
    {
        if (mailIndexerProxy == null ||
            (mailIndexerProxy.State != CommunicationState.Created &&
            mailIndexerProxy.State != CommunicationState.Opened &&
            mailIndexerProxy.State != CommunicationState.Opening))
        {
            mailIndexerProxy = CreateNewProxy();
        }

        return mailIndexerProxy;
    }

    private IIndexingServiceProxy CreateNewProxy()
    {
        // The address is read anew each time a proxy is created, not captured in the constructor.
        return indexingServiceFactory.Invoke(globalSettings.MailIndexerServiceAddress);
    }
}
