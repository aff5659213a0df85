using System;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Meetings.Teams.Authentication;
using OfficeSuite.Calendar.Meetings.Teams.Data;
using OfficeSuite.Calendar.Meetings.Teams.Exceptions;
using OfficeSuite.Calendar.Meetings.Teams.Services;
using OfficeSuite.Calendar.Meetings.Teams.Settings;
using OfficeSuite.Calendar.Meetings.Teams.Utils;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.QuareFen;
using Xunit;

namespace OfficeSuite.Tests.Calendar.Meetings
{
    /// <summary>
    /// Meetings made through the scheduler service client against a server on 127.0.0.1 that the
    /// settings point it at; the sign-in provider is a fake that hands out one token.
    /// </summary>
    public class TeamsSchedulerTests
    {
        private sealed class SignedIn : IActiveDirectoryAuthenticationService
        {
            public string Resource;
            public string GetIdTokenValue(string key) => "oid-1";
            public string GetAccessToken(string resource, Guid correlationId) { Resource = resource; return "token-1"; }
            public void InvalidateAuthContext() { }
            public void Initialize() { }
            public void Initialize(string authority, string clientId, string redirectUri, string loginHint) { }
        }

        private static SchedulerService Scheduler(string url, IActiveDirectoryAuthenticationService adal, out AppSettings settings)
        {
            var logger = new RecordingLogger();
            var state = new TeamsState();
            settings = new AppSettings(logger, state, null, new RegistryEditorService(new CustomRegistry(), logger));
            var container = new KeyValueContainer(new System.Collections.Generic.Dictionary<Setting, SettingItem>
            {
                [Setting.SchedulerServiceUrl] = new SettingItem(Setting.SchedulerServiceUrl, string.Empty),
                [Setting.AudienceUrl] = new SettingItem(Setting.AudienceUrl, string.Empty),
            }, logger);
            container.Add(Setting.SchedulerServiceUrl, url);
            container.Add(Setting.AudienceUrl, "https://audience.test/");
            settings.AddContainer(container).Wait();
            var users = new UserAccountService(settings, settings, logger, state);
            return new SchedulerService(logger, settings, users, new RequestAuthenticatorFactory(logger, settings, adal));
        }

        [Fact]
        public async Task CreateMeeting_PostsTheRequestAndReadsTheMeeting()
        {
            using var server = new LocalHttpServer(_ => (200, "{\"subject\":\"Review\",\"links\":{\"join\":\"https://teams.test/l/meetup-join/1\"}}"));
            var adal = new SignedIn();
            var scheduler = Scheduler(server.Url, adal, out _);

            var meeting = await scheduler.CreateMeetingAsync(new MeetingRequest { Subject = "Review" });

            Assert.Equal("https://teams.test/l/meetup-join/1", meeting.Links.Join);
            var request = Assert.Single(server.Requests);
            Assert.StartsWith("POST /teams/v1/meetings ", request);
            Assert.Contains("Review", request);
            Assert.Equal("https://audience.test/", adal.Resource);
        }

        [Fact]
        public async Task CreateMeeting_ErrorAnswerBecomesSchedulerServiceException()
        {
            using var server = new LocalHttpServer(_ => (400, "{\"DebugMessage\":\"bad subject\",\"StatusCode\":400}"));
            var scheduler = Scheduler(server.Url, new SignedIn(), out _);

            var error = await Assert.ThrowsAsync<SchedulerServiceException>(() => scheduler.CreateMeetingAsync(new MeetingRequest()));

            Assert.Equal(MeetingStatusCode.BadRequest, error.StatusCode);
            Assert.Equal("bad subject", error.Message);
        }

        [Fact]
        public async Task UpdateMeeting_AnsweredWithNoContentSucceedsWithNoMeeting()
        {
            using var server = new LocalHttpServer(_ => (204, string.Empty));
            var scheduler = Scheduler(server.Url, new SignedIn(), out _);

            var meeting = await scheduler.UpdateMeetingAsync(new Uri(server.Url + "teams/v1/meetings/m1"), new MeetingRequest { Subject = "Review", ETag = "\"1\"" });

            Assert.Null(meeting);
            Assert.StartsWith("POST /teams/v1/meetings/m1 ", Assert.Single(server.Requests));
        }

        [Fact]
        public async Task CreateMeeting_WithoutSignInSendsNothing()
        {
            using var server = new LocalHttpServer(_ => (200, "{}"));
            var scheduler = Scheduler(server.Url, new ActiveDirectoryAuthenticationService(null), out _);

            await Assert.ThrowsAsync<AdalException>(() => scheduler.CreateMeetingAsync(new MeetingRequest()));
            await Assert.ThrowsAsync<ArgumentNullException>(() => scheduler.CreateMeetingAsync(null));

            Assert.Empty(server.Requests);
            Assert.False(await scheduler.IsTeamsAccountAuthenticatedAsync());
        }
    }
}
