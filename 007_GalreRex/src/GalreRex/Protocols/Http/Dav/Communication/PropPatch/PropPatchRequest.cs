/*
 * Base for PROPPATCH requests: it fixes the HTTP method and builds the body from the
 * PropertiesToSet map a subclass supplies, under the root element from GetRequest.
 */
using System.Net.Http;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropPatch
{
    public abstract class PropPatchRequest<T> : CalDavRequest<T>
    {
        protected PropPatchRequest(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// Sealed, so no subclass can send these bodies with another method.
        /// </summary>
        public sealed override HttpMethod HttpMethod => Protocol.Dav.Methods.Proppatch;

        protected abstract IEnumerable<XName> PropertiesToRemove { get; }

        protected abstract IDictionary<XName, string> PropertiesToSet { get; }

        protected override void ConfigureRootElement(XElement root)
        {
            // A null or empty map leaves the root without children; otherwise each pair gets its
            // own set and prop wrapper, so two entries yield two set elements of one property
            // each, with values stored as escaped text.
            if (this.PropertiesToSet != null && this.PropertiesToSet.Any())
            {
                foreach (var item in this.PropertiesToSet)
                {
                    var setProperty = new XElement(Protocol.Dav.Set);
                    var prop = new XElement(Protocol.Dav.Prop);
                    var newProp = new XElement(item.Key);
                    newProp.Value = item.Value;
                    prop.Add(newProp);
                    setProperty.Add(prop);
                    root.Add(setProperty);
                }
            }
        }

        protected override XElement GetRequest() => new XElement(Protocol.Dav.PropPatch);
    }
}
