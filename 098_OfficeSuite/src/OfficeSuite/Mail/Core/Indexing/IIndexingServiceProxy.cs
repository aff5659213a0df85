/*
 * Sends string requests to the indexing service and exposes the channel's communication state.
 */
using System;
using System.ServiceModel;

namespace OfficeSuite.Mail.Core.Indexing
{       
    public interface IIndexingServiceProxy : IDisposable
    {
        String ProcessRequest(String data);

        CommunicationState State { get; }
    }
}
