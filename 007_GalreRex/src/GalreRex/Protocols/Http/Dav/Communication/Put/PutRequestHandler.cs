using System;
using System.Threading.Tasks;
using System.Net.Http;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Put
{
    /// <remarks>
    /// For a new event PUT with hashcode returns 201 created without an etag. ETag should be part of the
    /// response headers, though, to update it our local database.
    /// PUT when default alarm calendar is set to private calendar type return 403 with privilege error. 
    /// The same call with default alarm calendar is set to work calendar type return with 200 OK and etag.
    /// PUT for an existing event with the same sequence and timestamp with bigger order of ITIP messages ALSO returns 
    /// an etag (and does not return the Location). Later, GET request for the same event, with the returned etag will return
    /// the entity with a more recent timestamp. Seems to be a behavior fixed in recent versions of SoGo.
    /// </remarks>
    internal class PutRequestHandler : CalDavRequestHandler<PutResponse>
    {
        public PutRequestHandler()
        {
        }

        public override Task<PutResponse> Handle(HttpResponseMessage response)
        {
            Uri location;

            // PUT for an existing event with the same sequence and timestamp with bigger order of 
            // ITIP messages ALSO returns 
            // an etag (and does not return the Location). 
            // Later, GET request for the same event, with the returned etag will return
            // the entity with a more recent timestamp. 
            // Seems to be a behavior fixed in recent versions of SoGo.
            // So we return the requestUri as location (which should be the same)
            if (response.Headers.Location != null && !response.Headers.Location.IsAbsoluteUri)
            {
                // Some servers return relative locations
                // In that case we need to create an absolute uri
                location = new Uri(response.RequestMessage.RequestUri, response.Headers.Location);
            }
            else
            {
                // With no Location header the request URI stands in as the stored location.
                location = response.Headers.Location ?? response.RequestMessage.RequestUri;
            }
            
            string eTag = null;
            // Only the first ETag header value is kept; eTag stays null when the server sends
            // none, as on a 201 without ETag.
            if (response.Headers.TryGetValues("etag", out var possibleEtags))
            {
                eTag = possibleEtags.FirstOrDefault();
            }

            string uri = null;
            // Only the decoded path is returned, without scheme or host, matching the decoded URIs
            // used by the report handlers.
            if (!string.IsNullOrEmpty(location?.AbsolutePath))
            {
                uri = UrlUtility.UrlDecode(location.AbsolutePath.ToString());
            }

            return Task.FromResult(new PutResponse(uri, eTag));
        }
    }
}
