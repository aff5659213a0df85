using System;
using System.Collections.Generic;
using OfficeSuite.DependencyInjection;
using GalreRex.Protocols.Http.Contracts;
using GalreRex.Protocols.Http.Dav;
using Get = GalreRex.Protocols.Http.Dav.Communication.Get;
using Delete = GalreRex.Protocols.Http.Dav.Communication.Delete;
using MkCol = GalreRex.Protocols.Http.Dav.Communication.MkCol;
using Post = GalreRex.Protocols.Http.Dav.Communication.Post;
using PropFind = GalreRex.Protocols.Http.Dav.Communication.PropFind;
using PropPatch = GalreRex.Protocols.Http.Dav.Communication.PropPatch;
using Put = GalreRex.Protocols.Http.Dav.Communication.Put;
using Report = GalreRex.Protocols.Http.Dav.Communication.Report;
using MkCalendar = GalreRex.Protocols.Http.Dav.Communication.MkCalendar;
using Options = GalreRex.Protocols.Http.Dav.Communication.Options;

public static class RegistrationExtensions
{
    /// <summary>
    /// Wires the calendar and address book requests into the container; despite the name it
    /// registers the calendar requests too.
    /// </summary>
    public static void RegisterCardDav(this IServiceCollection services)
    {
        services
            .RegisterInstance(sp =>
            {
                // Hands out a factory rather than a single executor so that each authentication
                // provider gets its own executor instance.
                return new Func<IAuthenticationProvider, IHttpRequestExecutor>(provider =>
                {
                    // The provider is passed as a dependency override so the resolved executor
                    // uses the caller's credentials, not a registered default.
                    return sp.GetService<CalDavRequestExecutor>(DependencyOverride.With(provider));
                });
            });

        // Each entry maps a request type to the handler that parses its response and to the result
        // type that handler returns; the three types must agree or resolving the request fails.
        services.RegisterObjectMap()
            .Build(map =>
            {
                // The first group covers discovery: the current user's principal, then the address
                // book home, then the address books under it.
                map.Register<PropFind.CurrentUserPrincipalRequest, PropFind.CurrentUserPrincipalRequestHandler,
                                                   IEnumerable<PropFind.CurrentUserPrincipal>>()
                   .Register<PropFind.AddressbookHomeSetRequest, PropFind.AddressbookHomeSetRequestHandler,
                                                   PropFind.AddressbookHomeSet>()
                   .Register<PropFind.AddressbooksRequest, PropFind.AddressbooksRequestHandler,
                                                   ICollection<GalreRex.Protocols.Http.Dav.Communication.PropFind.Addressbook>>()
                   .Register<Get.iCalendarFileDownloadRequest, Get.iCalendarFileDownloadRequestHandler,
                                                   Get.iCalendarFile>()
                   .Register<Options.ResourceOptionsRequest, Options.ResourceOptionsRequestHandler,
                                                   Options.ResourceOptions>()
                   .Register<PropFind.CalendarEventsMetadataRequest, PropFind.CalendarEventsMetadataRequestHandler,
                                                   IEnumerable<GalreRex.Protocols.Http.Dav.Data.CalendarEventMetadata>>()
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
