using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav;
using OfficeSuite.Protocols.Http.Dav.Communication.Delete;
using OfficeSuite.Protocols.Http.Dav.Communication.Get;
using OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;
using OfficeSuite.Protocols.Http.Dav.Communication.MkCol;
using OfficeSuite.Protocols.Http.Dav.Communication.Options;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using OfficeSuite.Protocols.Http.Dav.Communication.Put;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Tests.Helpers;
using Xunit;
using CalendarComponents = OfficeSuite.Calendar.Domain.CalendarComponents;

namespace OfficeSuite.Tests.Protocols
{
    /// <summary>
    /// The CalDAV and CardDAV requests sent, through the executor that RegisterCardDav wires, to a
    /// radicale server that the test run starts on 127.0.0.1.
    /// </summary>
    [Collection(nameof(CommonServiceLocator.ServiceLocator))]
    public class CalDavServerTests : IClassFixture<RadicaleServer>
    {
        private const string Event = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//OfficeSuite//Tests//EN\r\nBEGIN:VEVENT\r\nUID:review-1\r\n" +
            "DTSTAMP:20260101T000000Z\r\nDTSTART:20260105T100000Z\r\nDTEND:20260105T110000Z\r\nSUMMARY:Review\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

        private readonly RadicaleServer server;
        private readonly IHttpRequestExecutor executor;

        public CalDavServerTests(RadicaleServer server)
        {
            this.server = server;
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(new TestLogger());
            scope.Services.RegisterCardDav();
            executor = scope.BuildServiceProvider().GetService<Func<IAuthenticationProvider, IHttpRequestExecutor>>()(new BasicAuthenticationProvider("anna", "secret"));
        }

        private Task<T> Send<T>(IHttpRequest<T> request) => executor.ExecuteAsync(request, CancellationToken.None);

        private Uri At(string path) => new Uri(server.Url + path.TrimStart('/'));

        private async Task<PutResponse> CalendarWithEvent(string calendar)
        {
            Assert.True((await Send(new CreateCalendarRequest(At($"anna/{calendar}/"), calendar, null))).Succeeded);
            return await Send(new PutRequest(At($"anna/{calendar}/review.ics"), Event));
        }

        [Fact]
        public async Task Discovery_FindsThePrincipalAndItsCalendarHome()
        {
            var principal = (await Send(new CurrentUserPrincipalRequest(At("/")))).First(p => p.IsCurrentUserPrincipal);
            var root = await Send(new RootCalendarRequest(At(principal.PrincipalUri)));

            Assert.Equal("/anna/", principal.PrincipalUri);
            Assert.Equal("/anna/", root.CalendarHomeSet);
            Assert.Equal("/anna/", root.PrincipalUrl);
        }

        [Fact]
        public async Task CreatedCalendar_IsListedWithItsProperties()
        {
            var created = await Send(new CreateCalendarRequest(At("anna/work/"), "Work", "#FF0000FF"));
            var calendar = (await Send(new ChildCalendarsRequest(At("anna/")))).Single(c => c.CalendarUri == "/anna/work/");

            Assert.True(created.Succeeded);
            Assert.Equal("Work", calendar.DisplayName);
            Assert.Equal("#FF0000FF", calendar.Color);
            Assert.Equal(CalendarComponents.VEvent, calendar.Components);
            Assert.Equal(ResourceTypes.Collection | ResourceTypes.Calendar, calendar.ResourceTypes);
            Assert.True(calendar.UserPrivileges.HasFlag(UserPrivileges.Write));
            Assert.NotNull(calendar.CTag);
        }

        [Fact]
        public async Task UpdatedCalendar_IsRenamed()
        {
            await Send(new CreateCalendarRequest(At("anna/renamed/"), "Before", null));

            var results = await Send(new UpdateEntityRequest(At("anna/renamed/"), new Dictionary<XName, string> { { Protocol.Dav.DisplayName, "After" } }));
            var calendar = (await Send(new ChildCalendarsRequest(At("anna/")))).Single(c => c.CalendarUri == "/anna/renamed/");

            Assert.Equal(("{DAV:}displayname", 200), (results.Single().PropertyName, results.Single().StatusCode));
            Assert.Equal("After", calendar.DisplayName);
        }

        [Fact]
        public async Task StoredEvent_IsListedWithItsETag()
        {
            var stored = await CalendarWithEvent("listed");
            var listed = await Send(new CalendarEventsMetadataRequest(At("anna/listed/")));

            Assert.Equal("/anna/listed/review.ics", stored.Uri);
            Assert.NotNull(stored.ETag);
            Assert.Equal(stored.ETag, listed.Single(e => e.Uri == stored.Uri).ETag);
        }

        [Fact]
        public async Task StoredEvent_IsDownloadedByItsHref()
        {
            var stored = await CalendarWithEvent("downloaded");

            var data = (await Send(new CalendarEventsDataRequest(At("anna/downloaded/"), new[] { stored.Uri }))).Single();

            Assert.Equal((stored.Uri, stored.ETag), (data.Uri, data.ETag));
            Assert.Contains("SUMMARY:Review", data.EventData);
        }

        [Fact]
        public async Task CalendarFile_IsDownloaded()
        {
            await CalendarWithEvent("file");

            var file = await Send(new iCalendarFileDownloadRequest(At("anna/file/")));

            Assert.StartsWith("BEGIN:VCALENDAR", file.Content);
            Assert.Contains("UID:review-1", file.Content);
        }

        [Fact]
        public async Task DeletedEvent_IsNoLongerListed()
        {
            var stored = await CalendarWithEvent("deleted");

            await Send(new DeleteRequest(At(stored.Uri)));

            Assert.DoesNotContain(await Send(new CalendarEventsMetadataRequest(At("anna/deleted/"))), e => e.Uri == stored.Uri);
        }

        [Fact]
        public async Task ResourceOptions_GiveTheServersFeaturesAndMethods()
        {
            var options = await Send(new ResourceOptionsRequest(At("anna/")));

            Assert.True(options.ServerOptions.HasFlag(ServerOptions.Level2 | ServerOptions.CalendarAccess | ServerOptions.Addressbook));
            Assert.True(options.HttpMethods.HasFlag(HttpMethods.MakeCalendar | HttpMethods.Report | HttpMethods.PropertyFind));
            Assert.False(options.HttpMethods.HasFlag(HttpMethods.Lock));
        }

        [Fact]
        public async Task CreatedAddressBook_IsListed()
        {
            var created = await Send(new CreateCollectionRequest(At("anna/contacts/"), "Contacts"));
            var home = await Send(new AddressbookHomeSetRequest(At("anna/")));
            var book = (await Send(new AddressbooksRequest(At(home.HomeSetUrl)))).Single(b => b.Uri == "/anna/contacts/");

            Assert.True(created.Succeeded);
            Assert.Equal("Contacts", book.DisplayName);
            Assert.True(book.ResourceTypes.HasFlag(ResourceTypes.AddressBook));
        }

        [Fact]
        public async Task StoredContact_IsListedAndDownloaded()
        {
            await Send(new CreateCollectionRequest(At("anna/people/"), "People"));
            var stored = await Send(new ContactPutRequest(At("anna/people/ben.vcf"),
                "BEGIN:VCARD\r\nVERSION:3.0\r\nUID:ben-1\r\nFN:Ben Miller\r\nN:Miller;Ben;;;\r\nEND:VCARD\r\n"));

            var listed = await Send(new ContactMetaDataRequest(At("anna/people/")));
            var contact = (await Send(new ContactDataRequest(At("anna/people/"), new[] { stored.Uri }))).Single();

            Assert.Equal(stored.ETag, listed.Single(c => c.Uri == "/anna/people/ben.vcf").ETag);
            Assert.Equal((stored.Uri, stored.ETag), (contact.Uri, contact.ETag));
            Assert.Contains("FN:Ben Miller", contact.AddressData);
        }
    }
}
