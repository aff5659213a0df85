using System;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Events.Internal;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Core
{
    /// <summary>
    /// The name under which a CalDAV calendar's event is put on the server: its folder's path and the event's id, one '/'
    /// between them, with ".ics"; an event without an id has no name.
    /// </summary>
    public class CalDavUniqueIdentifierTests
    {
        private sealed class Address : IAccountEmailAddressService
        {
            public string GetCurrentAccountEmailAddress() => "me@example.org";

            public string GetCurrentAccountDisplayName() => "Me";
        }

        [Fact]
        public void An_event_of_a_synchronized_calendar_is_named_under_its_folder()
        {
            var application = new OrganizerApplication(new StorageFixture.RecordingLogger(), null, null, null, account => null, null, null, null, null, null, null);
            var service = new CalDavUniqueIdentifierService(application, new Account(2, "guid"), new Address());

            Assert.Equal("/calendars/me/home/abc.ics", service.GenerateUniqueIdentifier("abc", "/calendars/me/home/"));
            Assert.Equal("/calendars/me/home/abc.ics", service.GenerateUniqueIdentifier("abc", "/calendars/me/home"));
            Assert.Throws<InvalidOperationException>(() => service.GenerateUniqueIdentifier("", "/calendars/me/home/"));
        }
    }
}
