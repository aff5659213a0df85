/*
 * Holds the decoded path and ETag from a PUT; either may be null, and only Uri can change after
 * construction.
 */
using System;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Put
{
    public class PutResponse
    {
        public PutResponse(string uri, string eTag) 
        {
            Uri = uri;
            ETag = eTag;
        }

        public string Uri { get; set; }

        public string ETag { get; }
    }
}
