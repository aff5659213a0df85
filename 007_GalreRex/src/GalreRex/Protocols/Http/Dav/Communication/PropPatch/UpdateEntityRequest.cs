/*
 * Sends a PROPPATCH that sets the given properties on one resource, then reports the status the
 * server returned for each property.
 */
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;

public class UpdateEntityRequest : PropPatchRequest<List<UpdatePropertyResult>>
{
    /// <summary>
    /// Kept by reference, so any change the caller makes to this dictionary before the body is
    /// built shows up in the request.
    /// </summary>
    private readonly IDictionary<XName, string> propertiesToSet;

    public UpdateEntityRequest(
        Uri uri,
        IDictionary<XName, string> propertiesToSet) : base(uri)
    {
        this.propertiesToSet = propertiesToSet;
    }

    /// <summary>
    /// Nothing is listed for removal, and no property names are listed for this request.
    /// </summary>
    protected override IEnumerable<XName> PropertiesToRemove => Enumerable.Empty<XName>();

    protected override IDictionary<XName, string> PropertiesToSet => this.propertiesToSet;

    protected override IEnumerable<XName> Properties => Enumerable.Empty<XName>();
}

internal class UpdatePropertyRequestHandler : PropPatchRequestHandler<List<UpdatePropertyResult>>
{
    public UpdatePropertyRequestHandler(
        IResponseParser<ProppatchResponse> responseParser) : base(responseParser)
    {
    }

    protected override List<UpdatePropertyResult> ParseResult(ProppatchResponse result, HttpResponseMessage response)
    {
        var results = new List<UpdatePropertyResult>();

        // Produces one result per property status, in the parser's order, so an empty status list
        // yields an empty list.
        foreach (var propertyStatus in result.PropertyStatuses)
        {
            results.Add(new UpdatePropertyResult
            {
                PropertyName = propertyStatus.Name.ToString(),
                StatusCode = propertyStatus.StatusCode
            });
        }

        return results;
    }
}

public class UpdatePropertyResult
{
    public string PropertyName { get; set; }

    public int StatusCode { get; set; }
}
