/*
 * Declares a contact metadata record and a PROPFIND request whose body names only getetag, so the
 * server is asked for each resource's entity tag without its contents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Domain;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

public class ContactMetaData
{
    public string ETag { get; set; }

    public string Data { get; set; }

    public string Uri { get; set; }
}

public class ContactMetaDataRequest : PropFindRequest<IEnumerable<ContactMetaData>>
{
    public ContactMetaDataRequest(Uri baseUri) : base(baseUri)
    {
    }

    protected override IEnumerable<XName> Properties =>
        new[] { Protocol.Dav.GetETag };
}
