/*
 * Works out what a resource supports using only the headers of an OPTIONS response. The DAV header
 * becomes ServerOptions flags and the Allow header becomes HttpMethods flags. Each starts from a
 * baseline flag, and every token found in the matching lookup table is OR-ed in. Tokens that are
 * not in a table are skipped, and the body is never read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Options;

using System.Net.Http;

internal class ResourceOptionsRequestHandler : CalDavRequestHandler<ResourceOptions>
{
    private HttpMethods GetHttpMethods(HttpResponseMessage response)
    {
        // Allow is a content header, so it is read from Content.Headers; if it is missing,
        // an empty list is used and only OPTIONS is counted.
        var httpMethods = response.Content.Headers
            .Where(h => h.Key == "Allow")
            .Select(h => h.Value)
            .FirstOrDefault() ?? Enumerable.Empty<string>();

        // OPTIONS is the starting flag because the response being parsed answers an OPTIONS call,
        // so that method is known to work.
        var result = HttpMethods.Options;

        foreach (var httpRes in httpMethods)
        {
            // The lookup uses the dictionary's default comparer, which is ordinal and
            // case-sensitive, so a token such as "get" is ignored.
            if (this.headerOperationMapping.ContainsKey(httpRes))
            {
                result |= this.headerOperationMapping[httpRes];
            }
        }

        return result;
    }

    /// <summary>
    /// Maps each method name as written in Allow to its flag; a name missing from this map adds
    /// nothing.
    /// </summary>
    private readonly Dictionary<string, HttpMethods> headerOperationMapping = new()
    {
        { "OPTIONS", HttpMethods.Options },
        { "GET", HttpMethods.Get },
        { "HEAD", HttpMethods.Head },
        { "POST", HttpMethods.Post },
        { "PUT", HttpMethods.Put },
        { "DELETE", HttpMethods.Delete },
        { "TRACE", HttpMethods.Trace },
        { "COPY", HttpMethods.Copy },
        { "MOVE", HttpMethods.Move },
        { "PROPFIND", HttpMethods.PropertyFind },
        { "PROPPATCH", HttpMethods.PropertyPatch },
        { "LOCK", HttpMethods.Lock },
        { "UNLOCK", HttpMethods.Unlock },
        { "REPORT", HttpMethods.Report },
        { "ACL", HttpMethods.AccessControlList },
        { "MKCOL", HttpMethods.MakeCollection },
        { "MKCALENDAR", HttpMethods.MakeCalendar },
        { "SEARCH", HttpMethods.Search }
    };

    private ServerOptions GetServerOptions(HttpResponseMessage response)
    {
        // All DAV header values are joined; an absent DAV header yields no tokens.
        var headerValues = response.Headers.TryGetValues("DAV", out var davValues) ? string.Join(",", davValues) : string.Empty;
        // Splits on commas and trims surrounding whitespace from each token.
        var items = headerValues.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim());

        // Level 1 is assumed for any server, also one that returns no DAV header.
        var result = ServerOptions.Level1;

        // Example: a DAV header of "1, 2, calendar-access" gives the tokens "1", "2" and
        // "calendar-access", so the result is Level1 | Level2 | CalendarAccess.
        foreach (var item in items)
        {
            if (this.headerServerMapping.ContainsKey(item))
            {
                result |= this.headerServerMapping[item];
            }
        }

        return result;
    }

    /// <summary>
    /// Maps DAV compliance tokens to flags; matching is exact and case-sensitive after trimming.
    /// </summary>
    private readonly Dictionary<string, ServerOptions> headerServerMapping = new()
    {
        { "1", ServerOptions.Level1 },
        { "2", ServerOptions.Level2 },
        { "3", ServerOptions.Level3 },
        { "access-control", ServerOptions.AccessControl },
        { "calendar-access", ServerOptions.CalendarAccess },
        { "calendar-schedule", ServerOptions.CalendarSchedule },
        { "calendar-auto-schedule", ServerOptions.CalendarAutoSchedule },
        { "calendar-availability", ServerOptions.CalendarAvailablity },
        { "inbox-availability", ServerOptions.InboxAvailability },
        { "calendar-proxy", ServerOptions.CalendarProxy },
        { "calendarserver-private-events", ServerOptions.CalendarServerPrivateEvents },
        { "calendarserver-private-comments", ServerOptions.CalendarServerPrivateComments },
        { "calendarserver-principal-property-search", ServerOptions.CalendarServerPrincipalPropertySearch },
        { "addressbook", ServerOptions.Addressbook },
        { "extended-mkcol", ServerOptions.ExtendedMkcol }
    };

    /// <summary>
    /// Both parses are synchronous, so the result is wrapped in an already-completed task.
    /// </summary>
    public override Task<ResourceOptions> Handle(HttpResponseMessage response)
    {
        var serverOptions = this.GetServerOptions(response);
        var httpMethods = this.GetHttpMethods(response);

        return Task.FromResult(new ResourceOptions
        {
            HttpMethods = httpMethods,
            ServerOptions = serverOptions
        });
    }
}
