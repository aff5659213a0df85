/*
 * Base for PROPFIND requests: it fixes the method and root element, so subclasses only choose
 * properties and depth.
 */
using System;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Net.Http;
using System.Xml.Linq;
using static Domain.Protocol;

public abstract class PropFindRequest<T> : CalDavRequest<T>
{
    protected PropFindRequest(Uri uri) : base(uri)
    {
    }

    /// <summary>
    /// Sealed so that no subclass can send a different method.
    /// </summary>
    public sealed override HttpMethod HttpMethod => Dav.Methods.Propfind;

    protected override XElement GetRequest()
    {
        return new XElement(Domain.Protocol.Dav.PropFind);
    }
}
