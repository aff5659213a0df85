/*
 * Wires the DAV client into the container: a factory delegate that yields a request executor for a
 * given authentication provider, response parsers for four response types, and a map pairing each
 * request type with its handler and result type. The one method registers address book and
 * calendar requests alike, including free-busy, PUT, DELETE and collection creation. Registration
 * only records types and factories; nothing is built until a service is requested.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using Get = OfficeSuite.Protocols.Http.Dav.Communication.Get;
using Delete = OfficeSuite.Protocols.Http.Dav.Communication.Delete;
using MkCol = OfficeSuite.Protocols.Http.Dav.Communication.MkCol;
using Post = OfficeSuite.Protocols.Http.Dav.Communication.Post;
using PropFind = OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using PropPatch = OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using Put = OfficeSuite.Protocols.Http.Dav.Communication.Put;
using Report = OfficeSuite.Protocols.Http.Dav.Communication.Report;
using MkCalendar = OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;
using Options = OfficeSuite.Protocols.Http.Dav.Communication.Options;

public static partial class RegistrationExtensions
{
    /// <summary>
    /// Extension method on IServiceCollection; it only adds registrations and resolves nothing
    /// itself.
    /// </summary>
    public static void RegisterCardDav(this IServiceCollection services)
    {
        // Registers one shared delegate rather than an executor: callers obtain it once and call
        // it with whichever IAuthenticationProvider they need.
        services
            .AddSingleton(sp =>
            {
                // The delegate closes over sp, so resolution happens at each invocation, not at
                // registration; two calls with two providers make two resolutions, and whether
                // they yield distinct executors depends on how CalDavRequestExecutor is
                // registered.
                return new Func<IAuthenticationProvider, IHttpRequestExecutor>(provider =>
                {
                    // Passes the caller's provider through DependencyOverride.With and returns the
                    // result typed as IHttpRequestExecutor.
                    return sp.GetService<CalDavRequestExecutor>(DependencyOverride.With(provider));
                });
            });

        // Keyed by closed interface types, e.g. IResponseParser<PropfindResponse>, so a consumer
        // resolves a parser by naming the response type it expects.
        services.AddTransient<IResponseParser<PropfindResponse>, PropfindResponseParser>();
        services.AddTransient<IResponseParser<ProppatchResponse>, ProppatchResponseParser>();
        services.AddTransient<IResponseParser<FreeBusyResponse>, FreeBusyResponseParser>();
        services.AddTransient<IResponseParser<MakeCalendarResponse>, MakeCalendarResponseParser>();

        // The lambda receives a map whose Register calls chain, each returning an object that
        // accepts the next Register.
        services.AddHttpProtocolServices(map =>
            {
                // Type arguments are request, handler and result; in the shown Delete case they
                // agree, since DeleteRequest is HttpRequest<DeleteResponse> and
                // DeleteRequestHandler is CalDavRequestHandler<DeleteResponse>, so the third
                // argument is DeleteResponse. PutRequest and ContactPutRequest both map to
                // PutRequestHandler and PutResponse, so one handler serves two request types. A
                // new request type gets its own Register call in this chain with the same result
                // type its request and handler declare.
                map.Register<PropFind.CurrentUserPrincipalRequest, PropFind.CurrentUserPrincipalRequestHandler,
                                                   IEnumerable<PropFind.CurrentUserPrincipal>>()
                   .Register<PropFind.AddressbookHomeSetRequest, PropFind.AddressbookHomeSetRequestHandler,
                                                   PropFind.AddressbookHomeSet>()
                   .Register<PropFind.AddressbooksRequest, PropFind.AddressbooksRequestHandler,
                                                   ICollection<OfficeSuite.Protocols.Http.Dav.Communication.PropFind.Addressbook>>()
                   .Register<Get.iCalendarFileDownloadRequest, Get.iCalendarFileDownloadRequestHandler,
                                                   Get.iCalendarFile>()
                   .Register<Options.ResourceOptionsRequest, Options.ResourceOptionsRequestHandler,
                                                   Options.ResourceOptions>()
                   .Register<PropFind.CalendarEventsMetadataRequest, PropFind.CalendarEventsMetadataRequestHandler,
                                                   IEnumerable<OfficeSuite.Protocols.Http.Dav.Data.CalendarEventMetadata>>()
                   .Register<PropFind.RootCalendarRequest, PropFind.RootCalendarRequestHandler,
                                                   PropFind.RootCalendar>()
                   .Register<PropFind.ChildCalendarsRequest, PropFind.ChildCalendarsRequestHandler,
                                                   List<PropFind.ChildCalendar>>()
                   .Register<PropFind.ContactMetaDataRequest, PropFind.ContactMetaDataRequestHandler,
                                                   IEnumerable<PropFind.ContactMetaData>>()
                   .Register<Report.ContactDataRequest, Report.ContactDataRequestHandler,
                                                   IEnumerable<Report.ContactData>>()
                   .Register<Report.CalendarEventsDataRequest, Report.CalendarEventsDataRequestHandler,
                                                   IEnumerable<Report.CalendarEventData>>()
                   .Register<Post.FreeBusyRequest, Post.FreeBusyRequestHandler,
                                                   IEnumerable<Post.FreeBusyData>>()
                   .Register<MkCalendar.CreateCalendarRequest, MkCalendar.CreateCalendarRequestHandler,
                                                   MkCalendar.CreateCalendarResult>()
                   .Register<PropPatch.UpdateEntityRequest, PropPatch.UpdatePropertyRequestHandler,
                                                   List<PropPatch.UpdatePropertyResult>>()
                   .Register<Put.PutRequest, Put.PutRequestHandler,
                                                   Put.PutResponse>()
                   .Register<Put.ContactPutRequest, Put.PutRequestHandler,
                                                   Put.PutResponse>()
                   .Register<Delete.DeleteRequest, Delete.DeleteRequestHandler,
                                                   Delete.DeleteResponse>()
                   .Register<PropFind.DefaultCalendarRequest, PropFind.DefaultCalendarRequestHandler,
                                                   IEnumerable<string>>()
                   .Register<MkCol.CreateCollectionRequest, MkCol.CreateCollectionRequestHandler,
                                                   MkCol.CreateCollectionResult>();
            });
    }
}
