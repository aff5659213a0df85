using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Protocols.Http.Dav;
using OfficeSuite.Protocols.Http.Dav.Communication.Options;
using OfficeSuite.Protocols.Http.Dav.Communication.Post;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.PropPatch;
using OfficeSuite.Protocols.Http.Dav.Communication.Put;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using Xunit;
using CalendarComponents = OfficeSuite.Calendar.Domain.CalendarComponents;

namespace OfficeSuite.Tests.Protocols
{
    public class DavResponseTests
    {
        private static HttpResponseMessage Reply(string body, HttpStatusCode status = (HttpStatusCode)207) =>
            new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/xml") };

        private static PropfindResponseParser PropfindParser() => new PropfindResponseParser(new LockResponseParser());

        [Fact]
        public async Task Multistatus_BecomesTheChildCalendars()
        {
            const string body = @"<?xml version='1.0' encoding='utf-8'?>
<d:multistatus xmlns:d='DAV:' xmlns:c='urn:ietf:params:xml:ns:caldav' xmlns:cs='http://calendarserver.org/ns/' xmlns:a='http://apple.com/ns/ical/'>
 <d:response>
  <d:href>/dav/anna/work%20cal/</d:href>
  <d:propstat><d:prop>
   <d:displayname>Work</d:displayname>
   <d:resourcetype><d:collection/><c:calendar/></d:resourcetype>
   <d:current-user-privilege-set><d:privilege><d:read/></d:privilege><d:privilege><d:write-content/></d:privilege></d:current-user-privilege-set>
   <cs:getctag>ctag-1</cs:getctag>
   <a:calendar-color>#FF0000FF</a:calendar-color>
   <a:calendar-order>3</a:calendar-order>
   <c:supported-calendar-component-set><c:comp name='VEVENT'/><c:comp name='VTODO'/></c:supported-calendar-component-set>
   <c:schedule-calendar-transp><c:transparent/></c:schedule-calendar-transp>
  </d:prop><d:status>HTTP/1.1 200 OK</d:status></d:propstat>
  <d:propstat><d:prop><c:calendar-description/></d:prop><d:status>HTTP/1.1 404 Not Found</d:status></d:propstat>
 </d:response>
</d:multistatus>";

            var calendar = (await new ChildCalendarsRequestHandler(PropfindParser()).Handle(Reply(body))).Single();

            Assert.Equal("/dav/anna/work cal/", calendar.CalendarUri);
            Assert.Equal("Work", calendar.DisplayName);
            Assert.Equal(ResourceTypes.Collection | ResourceTypes.Calendar, calendar.ResourceTypes);
            Assert.Equal(UserPrivileges.Read | UserPrivileges.WriteContent, calendar.UserPrivileges);
            Assert.Equal("ctag-1", calendar.CTag);
            Assert.Equal("#FF0000FF", calendar.Color);
            Assert.Equal(3, calendar.Order);
            Assert.Equal(CalendarComponents.VEvent | CalendarComponents.VToDo, calendar.Components);
            Assert.Equal(EventTransparency.Transparent, calendar.ScheduleTransparency);
            // A property in a 404 propstat is not the server's value: it stays unset.
            Assert.Null(calendar.Description);
        }

        [Fact]
        public async Task FreeBusyReply_GivesEachRecipientsData()
        {
            const string body = @"<C:schedule-response xmlns:D='DAV:' xmlns:C='urn:ietf:params:xml:ns:caldav'>
 <C:response><C:recipient><D:href>mailto:anna@example.com</D:href></C:recipient><C:request-status>2.0;Success</C:request-status>
  <C:calendar-data>BEGIN:VCALENDAR
BEGIN:VFREEBUSY
FREEBUSY:20260105T100000Z/20260105T110000Z
END:VFREEBUSY
END:VCALENDAR</C:calendar-data></C:response>
 <C:response><C:recipient><D:href>mailto:ben@example.com</D:href></C:recipient><C:request-status>3.7;Invalid calendar user</C:request-status></C:response>
</C:schedule-response>";

            var data = (await new FreeBusyRequestHandler(new FreeBusyResponseParser(new LockResponseParser())).Handle(Reply(body, HttpStatusCode.OK))).ToList();

            Assert.Equal(new[] { "mailto:anna@example.com", "mailto:ben@example.com" }, data.Select(d => d.Recipient));
            Assert.Contains("FREEBUSY:20260105T100000Z/20260105T110000Z", data[0].Content);
            Assert.Null(data[1].Content);
        }

        [Fact]
        public void LockReply_GivesItsActiveLocks()
        {
            const string body = @"<D:prop xmlns:D='DAV:'><D:lockdiscovery>
 <D:activelock><D:locktype><D:write/></D:locktype><D:lockscope><D:exclusive/></D:lockscope><D:depth>infinity</D:depth>
  <D:owner><D:href>mailto:anna@example.com</D:href></D:owner><D:timeout>Second-3600</D:timeout>
  <D:locktoken><D:href>urn:uuid:e71d4fae-5dec-22d6-fea5-00a0c91e6be4</D:href></D:locktoken>
  <D:lockroot><D:href>/dav/anna/work/</D:href></D:lockroot></D:activelock>
 <D:activelock><D:locktype><D:write/></D:locktype><D:lockscope><D:shared/></D:lockscope><D:depth>0</D:depth>
  <D:owner>Ben</D:owner><D:timeout>Infinite</D:timeout></D:activelock>
</D:lockdiscovery></D:prop>";

            var response = new LockResponseParser().Parse(body, 200, "OK");

            var (exclusive, shared) = (response.ActiveLocks.First(), response.ActiveLocks.Last());
            Assert.Equal(2, response.ActiveLocks.Count);
            Assert.Equal(LockScope.Exclusive, exclusive.LockScope);
            Assert.Equal(ApplyTo.Lock.ResourceAndAncestors, exclusive.ApplyTo);
            Assert.Equal("mailto:anna@example.com", exclusive.Owner.Value);
            Assert.Equal(TimeSpan.FromHours(1), exclusive.Timeout);
            Assert.Equal("urn:uuid:e71d4fae-5dec-22d6-fea5-00a0c91e6be4", exclusive.LockToken);
            Assert.Equal("/dav/anna/work/", exclusive.LockRoot);
            Assert.Equal(LockScope.Shared, shared.LockScope);
            Assert.Equal(ApplyTo.Lock.ResourceOnly, shared.ApplyTo);
            Assert.Equal("Ben", shared.Owner.Value);
            Assert.Null(shared.Timeout);
        }

        [Fact]
        public async Task ProppatchReply_GivesEachPropertysStatus()
        {
            const string body = @"<d:multistatus xmlns:d='DAV:' xmlns:a='http://apple.com/ns/ical/'><d:response><d:href>/dav/anna/work/</d:href>
 <d:propstat><d:prop><d:displayname/></d:prop><d:status>HTTP/1.1 200 OK</d:status></d:propstat>
 <d:propstat><d:prop><a:calendar-color/></d:prop><d:status>HTTP/1.1 403 Forbidden</d:status></d:propstat>
</d:response></d:multistatus>";

            var results = await new UpdatePropertyRequestHandler(new ProppatchResponseParser()).Handle(Reply(body));

            Assert.Equal(new[] { "{DAV:}displayname 200", "{http://apple.com/ns/ical/}calendar-color 403" },
                results.Select(r => $"{r.PropertyName} {r.StatusCode}"));
        }

        [Fact]
        public async Task UnreadableBodies_GiveNothing()
        {
            Assert.Empty(await new ChildCalendarsRequestHandler(PropfindParser()).Handle(Reply("<multistatus")));
            Assert.Empty(await new ChildCalendarsRequestHandler(PropfindParser()).Handle(Reply(string.Empty)));
            Assert.Empty(await new UpdatePropertyRequestHandler(new ProppatchResponseParser()).Handle(Reply("not xml")));
            Assert.Empty(new LockResponseParser().Parse(null, 200, "OK").ActiveLocks);
            await Assert.ThrowsAsync<InvalidOperationException>(() => new RootCalendarRequestHandler(PropfindParser()).Handle(Reply("<multistatus xmlns='DAV:'/>")));
        }

        [Fact]
        public async Task PutReply_GivesTheStoredPathAndETag()
        {
            var request = new HttpRequestMessage(HttpMethod.Put, "http://127.0.0.1/dav/anna/work/new.ics");
            var relative = new HttpResponseMessage(HttpStatusCode.Created) { RequestMessage = request };
            relative.Headers.Location = new Uri("/dav/anna/work/event%201.ics", UriKind.Relative);
            relative.Headers.TryAddWithoutValidation("ETag", "\"e1\"");
            var withoutLocation = new HttpResponseMessage(HttpStatusCode.NoContent) { RequestMessage = request };

            var moved = await new PutRequestHandler().Handle(relative);
            var stored = await new PutRequestHandler().Handle(withoutLocation);

            Assert.Equal(("/dav/anna/work/event 1.ics", "\"e1\""), (moved.Uri, moved.ETag));
            Assert.Equal(("/dav/anna/work/new.ics", null), (stored.Uri, stored.ETag));
        }

        [Fact]
        public async Task OptionsReply_ReadsEveryDavHeaderAndNeedsNone()
        {
            var response = Reply(string.Empty, HttpStatusCode.OK);
            response.Headers.TryAddWithoutValidation("DAV", "1,2");
            response.Headers.TryAddWithoutValidation("DAV", "calendar-access, calendarserver-private-events");

            var options = await new ResourceOptionsRequestHandler().Handle(response);
            var bare = await new ResourceOptionsRequestHandler().Handle(Reply(string.Empty, HttpStatusCode.OK));

            Assert.Equal(ServerOptions.Level1 | ServerOptions.Level2 | ServerOptions.CalendarAccess | ServerOptions.CalendarServerPrivateEvents, options.ServerOptions);
            Assert.Equal(HttpMethods.Options, options.HttpMethods);
            Assert.Equal(ServerOptions.Level1, bare.ServerOptions);
        }
    }
}
