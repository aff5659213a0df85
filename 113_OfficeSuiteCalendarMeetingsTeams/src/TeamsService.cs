/*
 * Handles online meetings for Teams by passing create, get, update and delete calls to the cached
 * scheduler service and turning the meetings it returns into OnlineMeetingMetadata. Activation
 * runs in the background. It discovers the installed Teams flavor, records that flavor and the
 * install root in the shared TeamsState, initializes settings and OneAuth, and then sets
 * IsAuthenticated from the install check and the scheduler's account check. Deactivate clears the
 * settings and shuts OneAuth down. Meet-now, join and chat all go through OpenTeamsUrl, which
 * validates the URL, tries a msteams: link when browser bypass is enabled and a flavor is
 * recorded, and otherwise shell-launches the plain URL.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;
using OfficeSuite.Calendar.Meetings.Teams.Authentication;
using OfficeSuite.Calendar.Meetings.Teams.Data;
using OfficeSuite.Calendar.Meetings.Teams.Discovery;
using OfficeSuite.Calendar.Meetings.Teams.Extensions;
using OfficeSuite.Calendar.Meetings.Teams.Interfaces;
using OfficeSuite.Calendar.Meetings.Teams.Services;
using OfficeSuite.Calendar.Meetings.Teams.Settings;
using OfficeSuite.Calendar.Meetings.Teams.Utils;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces.Workers;

namespace OfficeSuite.Calendar.Meetings.Teams;

/// <summary>
/// teamsState is the concrete shared instance: activation writes to it, and the install check reads
/// from it, which makes browser bypass depend on activation having run.
/// </summary>
internal class TeamsService(
    Interfaces.ISchedulerServiceWithCache schedulerService,
    ITeamsFlavorDiscoveryService teamsFlavorDiscoveryService,
    ILogger logger,
    TeamsState teamsState,
    Settings.AppSettings appSettings)
    : IOnlineMeetingService, IWorkerService, IActivatable
{
    /// <summary>
    /// Scheme put in front of the bypass path, so the shell opens a URL such as msteams:/l/x
    /// through whatever handler is registered for that scheme.
    /// </summary>
    private const string TeamsClientProtocolHandler = "msteams";
    /// <summary>
    /// Passed to UrlUtils.GetUrlPair as the launch agent whenever a bypass URL is built.
    /// </summary>
    private const string TeamsUserAgent = "OfficeSuite-MeetNow";
    private bool isAuthenticated;

    /// <summary>
    /// Raised only when authentication changes from false to true; a change back to false raises
    /// nothing.
    /// </summary>
    public event EventHandler<EventArgs> OnAuthenticationChanged;

    public bool IsAuthenticated
    {
        get => isAuthenticated;
        private set
        {
            // Ignoring repeated assignments means subscribers get at most one event for each
            // false-to-true change.
            if (isAuthenticated == value)
            {
                return;
            }

            isAuthenticated = value;
            if (isAuthenticated)
            {
                OnAuthenticationChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    private async Task ActivateInternal()
    {
        // Discovery, the disk check and settings setup run on a thread-pool thread, and the
        // awaited result is then assigned to IsAuthenticated.
        IsAuthenticated = await Task.Run(async () =>
        {
            TeamsFlavor teamsFlavor = teamsFlavorDiscoveryService.DiscoverTeamsFlavor();
            // If the flavor is Unknown or the root folder does not exist, TeamsState, settings and
            // OneAuth are left untouched, so TeamsState keeps whatever values it already held.
            if (teamsFlavor != TeamsFlavor.Unknown)
            {
                var teamsInstallPath = teamsFlavorDiscoveryService.GetTeamsRootLocation(teamsFlavor);
                if (Directory.Exists(teamsInstallPath))
                {
                    teamsState.TeamsFlavor = teamsFlavor;
                    teamsState.TeamsRootLocation = teamsInstallPath;
                    // Settings are initialized first because OneAuth startup receives them.
                    await appSettings.Initialize();
                    OneAuthAuthenticator.OneAuthStartup(appSettings, logger);
                }
            }

            logger.LogInfo($"{nameof(TeamsService)}.{nameof(ActivateInternal)}: TeamsFlavor: {teamsState.TeamsFlavor}");
            logger.LogInfo($"{nameof(TeamsService)}.{nameof(ActivateInternal)}: TeamsRootLocation: {teamsState.TeamsRootLocation}");

            // Because && short-circuits, the scheduler's account check runs only when the recorded
            // flavor is not Unknown.
            return IsTeamsExecutableInstalled() && await schedulerService.IsTeamsAccountAuthenticatedAsync();
        });

        // If any earlier step throws, the task ends before this line and IsActive is not set.
        IsActive = true;
    }

    public bool IsActive { get; private set; }

    public void Activate()
    {
        // Returns before discovery and authentication finish, so IsActive and IsAuthenticated may
        // still hold their old values right after this call.
        ActivateInternal().Forget(logger);
    }

    public void Deactivate()
    {
        // IsAuthenticated and TeamsState are not reset here.
        IsActive = false;
        appSettings.Cleanup();
        OneAuthAuthenticator.OneAuthShutdown(logger);
    }

    public Task InitializeCache()
    {
        return schedulerService.InitializeCache();
    }

    /// <summary>
    /// Returns null when the scheduler returned no meeting.
    /// </summary>
    private OnlineMeetingMetadata GetOnlineMeetingMetadata(MeetingMetadata? teamsMeeting)
    {
        OnlineMeetingMetadata meetingMetadata = null;
        if (teamsMeeting != null)
        {
            // The group context is serialized with the short JSON names defined on
            // TeamsOutlookMeetingGroupContext.
            var outlookMeetingContext = JsonConvert.SerializeObject(new TeamsOutlookMeetingGroupContext(teamsMeeting.GroupContext));

            string hexData = null;

            if (teamsMeeting.Body?.Html != null)
            {
                // Only the text after the first comma is URL-decoded; for example "abc,12%2C3"
                // becomes "12,3".
                var index = teamsMeeting.Body.Html.IndexOf(",");

                // The comma must not be at position 0 and must have at least one character after
                // it; otherwise hexData stays null.
                if (index > 0 && teamsMeeting.Body.Html.Length > index + 1)
                {
                    hexData = WebUtility.UrlDecode(teamsMeeting.Body.Html.Substring(index + 1, teamsMeeting.Body.Html.Length - index - 1));
                }
            }

            // Links must be non-null because Join is read without a check, while the Update link
            // may be null.
            meetingMetadata = new OnlineMeetingMetadata(teamsMeeting.Links.Join, teamsMeeting.Links.Update?.ToString(), teamsMeeting.OnlineMeetingConfLink, hexData, outlookMeetingContext);
        }

        return meetingMetadata;
    }

    public async Task<OnlineMeetingMetadata> CreateMeetingAsync(OnlineMeetingRequest request)
    {
        var meetingRequest = new MeetingRequest(request);
        var teamsMeeting = await schedulerService.CreateMeetingAsync(meetingRequest);
        return GetOnlineMeetingMetadata(teamsMeeting);
    }

    public Task<HttpStatusCode> DeleteMeetingAsync(Uri meetingUri)
    {
        return schedulerService.DeleteMeetingAsync(meetingUri);
    }

    public async Task<OnlineMeetingMetadata> GetMeetingAsync(Uri meetingUri)
    {
        var teamsMeeting = await schedulerService.GetMeetingAsync(meetingUri);
        return GetOnlineMeetingMetadata(teamsMeeting);
    }

    public async Task<OnlineMeetingMetadata> UpdateMeetingAsync(Uri meetingUri, OnlineMeetingRequest request)
    {
        var meetingRequest = new MeetingRequest(request);
        var teamsMeeting = await schedulerService.UpdateMeetingAsync(meetingUri, meetingRequest);
        return GetOnlineMeetingMetadata(teamsMeeting);
    }

    public async Task CreateMeetNowAsync(string organizer)
    {
        // The meeting lasts from now for MeetingAddinMeetNowCacheExpiryInDays days; a value of 1
        // ends it 24 hours after it starts.
        var request = new MeetingRequest
        {
            StartTime = DateTime.UtcNow,
            EndTime = DateTime.UtcNow.AddDays(appSettings.MeetingAddinMeetNowCacheExpiryInDays),
            MeetingType = MeetingType.MeetNow,
            PstnConference = new MeetingPstnRequestInfo
            {
                IsEnabled = appSettings.EnablePstn
            },
            Participants = new MeetingParticipants
            {
                Organizer = organizer
            }
        };
        var teamsMeeting = await schedulerService.CreateMeetingAsync(request);
        // If the scheduler returns null, nothing is opened and no error is raised.
        if (teamsMeeting != null)
        {
            var url = teamsMeeting.Links.Join;
            // Validation inside OpenTeamsUrl can throw MeetNowException back to the caller when
            // the join link is empty or invalid.
            OpenTeamsUrl(url);
        }
    }

    /// <summary>
    /// Returns true only when Process.Start does not throw; shell execution leaves it to the OS to
    /// pick the handler for the URL's scheme.
    /// </summary>
    private bool TryExecuteUrl(string url)
    {
        var success = false;
        try
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });

            success = true;
        }
        catch (Win32Exception ex) when (ex.NativeErrorCode == 1155 || ex.NativeErrorCode == -2147221003)
        {
            // Obtained from https://learn.microsoft.com/en-us/windows/win32/debug/system-error-codes--1000-1299
            logger.LogWarn($"{nameof(TeamsService)}.{nameof(TryExecuteUrl)}: It seems like Microsoft Teams is not installed.");
        }
        catch (Exception ex)
        {
            // Any other launch failure is logged and reported as false, so the caller can try the
            // next URL.
            logger.LogWarn($"{nameof(TeamsService)}.{nameof(TryExecuteUrl)}: Unexpected error occurred when launching url {url}.\n Exception:", ex);
        }

        return success;
    }

    private void OpenTeamsUrl(string url)
    {
        // Always validated as a meet-now URL, so an invalid URL from JoinMeeting or CreateChat
        // also throws MeetNowException; validation may replace url with an escaped form.
        ValidateJoinUrl(ref url, true);

        var urlLaunched = false;
        if (TryGetBrowserBypassUrl(url, TeamsUserAgent, out var browserBypassUrl))
        {
            logger.LogInfo($"{nameof(TeamsService)}.{nameof(OpenTeamsUrl)}: Trying to execute using browser bypass url");
            urlLaunched = TryExecuteUrl(browserBypassUrl);
        }

        // Falls back to the http(s) URL when bypass is off, no bypass URL could be built, or
        // launching the bypass URL failed.
        if (!urlLaunched)
        {
            logger.LogInfo($"{nameof(TeamsService)}.{nameof(OpenTeamsUrl)}: Trying to execute using browser url");
            TryExecuteUrl(url);
        }
    }

    public void JoinMeeting(string meetingUrl)
    {
        // URLs without the meetup-join path are ignored without any error, and a null meetingUrl
        // throws on Contains.
        if (meetingUrl.Contains("teams.microsoft.com/l/meetup-join/"))
        {
            OpenTeamsUrl(meetingUrl);
        }
    }

    public void CreateChat(IEnumerable<string> participants, string topic)
    {
        var users = string.Join(",", participants.Select(WebUtility.UrlEncode));
        // Each participant is URL-encoded, then they are joined with commas, for example
        // "a%40x,b%40y".
        var meetingUrl = @"https://teams.microsoft.com/l/chat/0/0?users=" + users + @"&topicName=" + WebUtility.UrlEncode(topic);

        // The https chat URL passes the scheme check in validation before it is launched.
        OpenTeamsUrl(meetingUrl);
    }

    private bool IsTeamsExecutableInstalled()
    {
        // Reads the flavor that activation recorded, so the answer depends on activation having
        // run.
        return teamsState.TeamsFlavor != TeamsFlavor.Unknown;
    }

    private bool TryGetBrowserBypassUrl(string joinUrl, string launchAgent, out string browserBypassUrl)
    {
        var bypassUrlObtained = false;
        browserBypassUrl = null;
        // A bypass URL is built only when the setting is on and a flavor is recorded; otherwise
        // the method returns false and browserBypassUrl stays null.
        if (appSettings.BypassBrowserForJoin && IsTeamsExecutableInstalled())
        {
            try
            {
                Tuple<string, string>? joinUrlDromatPair = UrlUtils.GetUrlPair(joinUrl, launchAgent);
                // Only the pair's second item is used, and a null pair or an empty second item
                // means no bypass.
                if (joinUrlDromatPair != null && !string.IsNullOrEmpty(joinUrlDromatPair.Item2))
                {
                    // For example, a second item of "/l/x" gives "msteams:/l/x".
                    browserBypassUrl = $"{TeamsClientProtocolHandler}:{joinUrlDromatPair.Item2}";
                    bypassUrlObtained = true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(nameof(TryGetBrowserBypassUrl), ex);
            }
        }

        return bypassUrlObtained;
    }

    /// <summary>
    /// Unlike OpenTeamsUrl, no validation is done here; the input comes back unchanged when no
    /// bypass URL can be built.
    /// </summary>
    public string NormalizeJoinUrl(string joinUrl)
    {
        string newJoinUrl = joinUrl;
        try
        {
            // Handles Browser Bypass case.
            if (TryGetBrowserBypassUrl(joinUrl, TeamsUserAgent, out string browserBypassUrl))
            {
                newJoinUrl = browserBypassUrl;
            }
        }
        catch (Exception ex)
        {
            logger.LogError(nameof(NormalizeJoinUrl), ex);
        }

        return newJoinUrl;
    }

    /// <summary>
    /// The checks run in order: empty, absolute http/https, optional sanitizing, optional escaping.
    /// The first check that fails throws, and isMeetNowMeeting decides between the meet-now and
    /// join exception types.
    /// </summary>
    private void ValidateJoinUrl(ref string joinUrl, bool isMeetNowMeeting)
    {
        if (string.IsNullOrEmpty(joinUrl))
        {
            if (isMeetNowMeeting)
            {
                throw new MeetNowException(MeetNowError.MeetNowJoinUrlUnavailable);
            }

            throw new JoinMeetingException(JoinError.JoinUrlUnavailable);
        }

        // Relative URLs and any other scheme, msteams: included, are rejected.
        if (!Uri.TryCreate(joinUrl, UriKind.Absolute, out var parsedJoinUrl) ||
            (parsedJoinUrl.Scheme != Uri.UriSchemeHttps && parsedJoinUrl.Scheme != Uri.UriSchemeHttp))
        {
            if (isMeetNowMeeting)
            {
                throw new MeetNowException(MeetNowError.InvalidMeetNowJoinUrl);
            }

            throw new JoinMeetingException(JoinError.InvalidJoinUrl);
        }

        if (appSettings.EnableSanitizeJoinUrl)
        {
            if (!UrlUtils.IsValidUrl(joinUrl))
            {
                if (isMeetNowMeeting)
                {
                    throw new MeetNowException(MeetNowError.InvalidMeetNowJoinUrl);
                }

                throw new JoinMeetingException(JoinError.InvalidJoinUrl);
            }
        }

        // if the url contains `&amp;language=en-us` it will not be recognized as a valid url.
        if (appSettings.EnsureJoinUrlEncoded)
        {
            // Escaping happens only when the text of a Uri built from joinUrl equals joinUrl,
            // ignoring case; when they differ, joinUrl is left unchanged.
            if (string.Compare(new Uri(joinUrl).ToString(), joinUrl, true) == 0)
            {
                joinUrl = Uri.EscapeUriString(joinUrl);
            }
        }
    }

    /// <summary>
    /// Copies the scheduler's group context so it is serialized with short property names; the
    /// constructor overwrites IsPrivate's default of true with the source value.
    /// </summary>
    public class TeamsOutlookMeetingGroupContext
    {
        public TeamsOutlookMeetingGroupContext(TeamsMeetingGroupContext context)
        {
            ThreadId = context.ThreadId;
            IsPrivate = context.IsPrivate;
            Type = context.Type;
            MId = context.MId;
            RId = context.RId;
            Uid = context.Uid;
        }

        [JsonProperty(PropertyName = "cid")]
        public string ThreadId { get; set; }

        [JsonProperty(PropertyName = "private")]
        public bool IsPrivate { get; set; } = true;

        [JsonProperty(PropertyName = "type")]
        public uint Type { get; set; }

        [JsonProperty(PropertyName = "mid")]
        public ulong MId { get; set; }

        [JsonProperty(PropertyName = "rid")]
        public ulong RId { get; set; }

        [JsonProperty(PropertyName = "uid")]
        public string Uid { get; set; }
    }
}
