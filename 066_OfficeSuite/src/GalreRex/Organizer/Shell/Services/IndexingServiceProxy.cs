/*
 * Sends string requests to the indexing service contract at a given address. Before each call it
 * opens the WCF channel and waits until the channel is open.
 */
using GalreRex.Ipc;
using GalreRex.Mail.Core.Indexing;
using GalreRex.Mail.Indexer.Contacts;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace GalreRex.Organizer.Shell.Services
{
	/// <summary>
	/// Proxy of Indexing service
	/// </summary>
	public class IndexingServiceProxy : ClientBase<IIndexingService>, IIndexingServiceProxy
	{
		/// <inheritdoc />
        static IndexingServiceProxy()
        {
            // AlwaysOn lets proxies whose endpoint is built in code, as the constructor does,
            // still reuse a cached channel factory.
            CacheSetting = CacheSetting.AlwaysOn;
        }

        /// <inheritdoc />
	    public IndexingServiceProxy(string serviceAddress)
	        : base(new ServiceEndpoint(
	            ContractDescription.GetContract(typeof(IIndexingService)),
	            new UnboundedNetNamedBinding(),
	            new EndpointAddress(serviceAddress)))
	    {
	    }

	    /// <inheritdoc />
	    public string ProcessRequest(string request)
	    {
	        OpenChannel();

	        // The state is read again after waiting, and any state other than Opened stops the
	        // call before it reaches the channel.
	        if (State != CommunicationState.Opened)
	        {
	            throw new InvalidOperationException($"Communication channel state is not opened. State={State}");
	        }

	        return Channel.ProcessRequest(request);
        }

        private void OpenChannel()
        {
            // Polls in 10 ms steps and calls Open only when no open is already in progress, so a
            // caller waits for a pending open instead of starting another.
            while (!State.Equals(CommunicationState.Opened))
            {
                if (State.Equals(CommunicationState.Opening) == false)
                {
                    Open();
                }

                Thread.Sleep(10);
            }
        }
    }
}
