/*
 * Wraps a remote scheduler service for Teams meetings: create, fetch, update and cancel calls all
 * go through one HttpClient that is set up once per instance with a base address, a JSON Accept
 * header, a default If-Match of "*", a user agent and a 20-second timeout. Each public call makes
 * a fresh GUID telemetry id, authenticates the client with an IAuthenticator, and sends the
 * request with extra headers. On a non-success status it reads a MeetingErrorMessage from the body
 * and throws SchedulerServiceException. Success bodies become MeetingMetadata stamped with the
 * response ETag. Every caught exception goes to HandleException, which always throws, so the
 * meeting methods return only after success, and IAppSettings flags choose POST or PATCH and how
 * bodies are deserialized.
 */
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using QuareFen.Utils;
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;
using OfficeSuite.Calendar.Meetings.Teams.Authentication;
using OfficeSuite.Calendar.Meetings.Teams.Data;
using OfficeSuite.Calendar.Meetings.Teams.Exceptions;
using OfficeSuite.Calendar.Meetings.Teams.Extensions;
using OfficeSuite.Calendar.Meetings.Teams.Interfaces;
using OfficeSuite.Calendar.Meetings.Teams.Settings;

namespace OfficeSuite.Calendar.Meetings.Teams.Services
{
    internal class SchedulerService
        : ISchedulerService
    {
        /// <summary>
        /// Static, so one event is shared by every instance; it starts unsignaled, and WaitOne
        /// returns after a Set or after its 2-second timeout, whichever comes first.
        /// </summary>
        private static readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private readonly ILogger logger;
        private readonly IAppSettings appSettings;
        private readonly IUserAccountService userAccountService;
        private readonly IRequestAuthenticatorFactory requestAuthenticatorFactory;
        /// <summary>
        /// Assigned in the constructor and read through the Client property for sending;
        /// AuthenticateRequest reads this field directly.
        /// </summary>
        private HttpClient client;
        /// <summary>
        /// Cached authenticator; stays null if the constructor's eager attempt threw, until a later
        /// GetAuthenticator call fills it.
        /// </summary>
        private IAuthenticator authenticator;

        public SchedulerService(
            ILogger logger,
            IAppSettings appSettings,
            IUserAccountService userAccountService,
            IRequestAuthenticatorFactory requestAuthenticatorFactory)
        {
            this.logger = logger;
            this.appSettings = appSettings;
            this.userAccountService = userAccountService;
            this.requestAuthenticatorFactory = requestAuthenticatorFactory;
            // The true argument makes the client own and dispose the handler.
            client = new HttpClient(new HttpClientHandler(), true);
            InitalizeHttpClient(client);

            // Eager attempt only: if the factory throws here, the field stays null and the first
            // request's GetAuthenticator asks the factory again.
            try
            {
                authenticator = GetAuthenticator();
            }
            catch
            {
                // Ignore exception as we want to initialize the authenticator lazily
            }
        }

        /// <summary>
        /// Read on each InitalizeHttpClient call, so the base address follows the setting at the
        /// time the client is built.
        /// </summary>
        private string BaseUri => appSettings.SchedulerServiceUrl;

        // Needed to make InitializeHttpClient only once per instance.
        private HttpClient Client
        {
            get
            {
                // Checked again after waiting so that a client built by another caller during the
                // wait is reused instead of replaced.
                if (client == null)
                {
                    autoResetEvent.WaitOne(2000);
                    if (client == null)
                    {
                        client = new HttpClient(new HttpClientHandler(), true);
                        InitalizeHttpClient(client);
                    }

                    autoResetEvent.Set();
                }

                return client;
            }
        }

        /// <summary>
        /// Posts the request as JSON to the relative path teams/v1/meetings, resolved against the
        /// client's base address, and returns the created meeting with its ETag.
        /// </summary>
        public async Task<MeetingMetadata> CreateMeetingAsync(MeetingRequest meetingRequest)
        {
            if (meetingRequest == null)
            {
                logger.LogError("SchedulerService.CreateMeetingAsync: Request can't be null");
                throw new ArgumentNullException(nameof(meetingRequest));
            }

            MeetingMetadata meeting = null;
            // A new id per call; it goes out in a request header and into every log line and
            // exception for this call, so one attempt can be traced end to end.
            var telemetryId = Guid.NewGuid().ToString();

            try
            {
                // Runs before headers are built; an authentication failure goes straight to
                // HandleException without any request being sent.
                await AuthenticateRequest();

                // These headers go with this request only; the Accept-Language value is the name
                // of a fixed culture, not the caller's culture.
                var headers = new NameValueCollection
                {
                    { "X-MS-Skype-MLC-Telemetry-Id", telemetryId },
                    { "Accept-Language", new System.Globalization.CultureInfo(1033).Name },
                };

                var response = await this.SendRequestAsJsonAsync<MeetingRequest>(isPostMethod: true, "teams/v1/meetings", meetingRequest, headers);

                // An error status is turned into a SchedulerServiceException carrying the parsed
                // error body and the telemetry id.
                if (!response.IsSuccessStatusCode)
                {
                    MeetingErrorMessage meetingErrorMessage;
                    // With the flag on, the body is read as a string and parsed by
                    // Newtonsoft.Json; with it off, ReadAsAsync parses it through the HTTP
                    // formatting extensions.
                    if (appSettings.EnableDeserializationIssueFix)
                    {
                        meetingErrorMessage = JsonConvert.DeserializeObject<MeetingErrorMessage>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        meetingErrorMessage = await response.Content.ReadAsAsync<MeetingErrorMessage>();
                    }

                    logger.LogError($"{nameof(SchedulerService)}.{nameof(CreateMeetingAsync)}: Received an error response: {meetingErrorMessage}, telemetryId: {telemetryId}.");
                    throw new SchedulerServiceException(meetingErrorMessage, telemetryId);
                }

                if (appSettings.EnableDeserializationIssueFix)
                {
                    var jsonResponse = await response.Content.ReadAsStringAsync();
                    meeting = Newtonsoft.Json.JsonConvert.DeserializeObject<MeetingMetadata>(jsonResponse);
                }
                else
                {
                    meeting = await response.Content.ReadAsAsync<MeetingMetadata>();
                }

                // Copies the response ETag onto the result; UpdateMeetingAsync sends a request's
                // ETag as If-Match.
                meeting.ETag = response.Headers.ETag.Tag;

                logger.LogInfo($"{nameof(SchedulerService)}.{nameof(CreateMeetingAsync)}: Successfully created meeting. meetingUri: {response.Headers.Location}, telemetryId: {telemetryId}.");
            }
            catch (Exception ex)
            {
                // HandleException always throws, so the return below is reached only when the try
                // block completed.
                HandleException(ex, telemetryId, nameof(CreateMeetingAsync));
            }

            return meeting;
        }

        /// <summary>
        /// Fetches one meeting by URI, with the same error handling and ETag stamping as
        /// CreateMeetingAsync.
        /// </summary>
        public async Task<MeetingMetadata> GetMeetingAsync(Uri meetingUri)
        {
            MeetingMetadata meeting = null;
            var telemetryId = string.Empty;
            telemetryId = Guid.NewGuid().ToString();
            logger.LogInfo($"{nameof(SchedulerService)}.{nameof(GetMeetingAsync)}: Attempting to fetch meeting: {meetingUri}, telemetryId: {telemetryId}.");

            try
            {
                await AuthenticateRequest();

                var headers = new NameValueCollection
                {
                    { "X-MS-Skype-MLC-Telemetry-Id", telemetryId }
                };

                // Only the path and query of meetingUri are sent, so the host comes from the
                // client's base address even when meetingUri is absolute on another host.
                var response = await Client.GetAsync(meetingUri.PathAndQuery, headers);
                if (!response.IsSuccessStatusCode)
                {
                    MeetingErrorMessage meetingErrorMessage;
                    if (appSettings.EnableDeserializationIssueFix)
                    {
                        meetingErrorMessage = JsonConvert.DeserializeObject<MeetingErrorMessage>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        meetingErrorMessage = await response.Content.ReadAsAsync<MeetingErrorMessage>();
                    }

                    logger.LogError($"{nameof(SchedulerService)}.{nameof(GetMeetingAsync)}: Received an error response: {meetingErrorMessage}, telemetryId: {telemetryId}.");
                    throw new SchedulerServiceException(meetingErrorMessage, telemetryId);
                }

                if (appSettings.EnableDeserializationIssueFix)
                {
                    var jsonResponse = await response.Content.ReadAsStringAsync();
                    meeting = Newtonsoft.Json.JsonConvert.DeserializeObject<MeetingMetadata>(jsonResponse);
                }
                else
                {
                    meeting = await response.Content.ReadAsAsync<MeetingMetadata>();
                }

                meeting.ETag = response.Headers.ETag.Tag;
                logger.LogInfo($"{nameof(SchedulerService)}.{nameof(GetMeetingAsync)}: Successfully retrieved meeting. meetingUri: {meetingUri}, telemetryId: {telemetryId}.");
            }
            catch (Exception ex)
            {
                HandleException(ex, telemetryId, nameof(GetMeetingAsync));
            }

            return meeting;
        }

        /// <summary>
        /// Sends changes to an existing meeting, choosing PATCH or POST from two feature flags and
        /// the meeting type.
        /// </summary>
        public async Task<MeetingMetadata> UpdateMeetingAsync(Uri meetingUri, MeetingRequest meetingRequest)
        {
            if (meetingRequest == null)
            {
                logger.LogError("SchedulerService.UpdateMeetingAsync: Request can't be null");
                throw new ArgumentNullException(nameof(meetingRequest));
            }

            MeetingMetadata meeting = null;
            var telemetryId = Guid.NewGuid().ToString();

            try
            {
                await AuthenticateRequest();

                // If-Match carries the ETag held by the request, in addition to the default
                // If-Match header set on the client.
                var headers = new NameValueCollection
                {
                    { "X-MS-Skype-MLC-Telemetry-Id", telemetryId },
                    { "If-Match", meetingRequest.ETag },
                    { "Accept-Language", new System.Globalization.CultureInfo(1033).Name },
                };

                HttpResponseMessage? response;

                // Example: a broadcast meeting with EnablePatchForBroadcast off falls to the POST
                // branch even when EnableUpdateMeetingPatchAPI is on, because the second branch
                // only covers non-broadcast meetings.
                if (appSettings.EnablePatchForBroadcast && meetingRequest.MeetingType == MeetingType.Broadcast)
                {
                    logger.LogInfo($"{nameof(SchedulerService)}.{nameof(UpdateMeetingAsync)}: Calling SS Patch API for broadcast.");
                    response = await this.SendRequestAsJsonAsync<MeetingRequest>(isPostMethod: false, meetingUri, meetingRequest, headers);
                }
                else if (appSettings.EnableUpdateMeetingPatchAPI && meetingRequest.MeetingType != MeetingType.Broadcast)
                {
                    logger.LogInfo($"{nameof(SchedulerService)}.{nameof(UpdateMeetingAsync)}: Calling SS Patch API for Update meeting.");
                    response = await this.SendRequestAsJsonAsync<MeetingRequest>(isPostMethod: false, meetingUri, meetingRequest, headers);
                }
                else
                {
                    logger.LogInfo($"{nameof(SchedulerService)}.{nameof(UpdateMeetingAsync)}: Calling SS Post API for Update meeting.");
                    response = await this.SendRequestAsJsonAsync<MeetingRequest>(isPostMethod: true, meetingUri, meetingRequest, headers);
                }

                if (!response.IsSuccessStatusCode)
                {
                    MeetingErrorMessage meetingErrorMessage;
                    if (appSettings.EnableDeserializationIssueFix)
                    {
                        meetingErrorMessage = JsonConvert.DeserializeObject<MeetingErrorMessage>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        meetingErrorMessage = await response.Content.ReadAsAsync<MeetingErrorMessage>();
                    }

                    logger.LogError($"{nameof(SchedulerService)}.{nameof(UpdateMeetingAsync)}: Received an error response: {meetingErrorMessage}, telemetryId: {telemetryId}.");
                    throw new SchedulerServiceException(meetingErrorMessage, telemetryId);
                }

                if (appSettings.EnableDeserializationIssueFix)
                {
                    var jsonResponse = await response.Content.ReadAsStringAsync();
                    meeting = Newtonsoft.Json.JsonConvert.DeserializeObject<MeetingMetadata>(jsonResponse);
                }
                else
                {
                    meeting = await response.Content.ReadAsAsync<MeetingMetadata>();
                }

                // Guards the ETag copy because deserialization can yield null, for example on an
                // empty body.
                if (meeting != null)
                {
                    meeting.ETag = response.Headers.ETag.Tag;
                }

                // Only applies when the broadcast PATCH flag is on and the returned meeting is a
                // broadcast; GroupContext is assumed non-null there.
                if (appSettings.EnablePatchForBroadcast)
                {
                    if (meeting != null && meeting.MeetingType == MeetingType.Broadcast)
                    {
                        // SS patch API for broadcast meetings is not returning this information.
                        meeting.GroupContext.Type = TeamsMeetingGroupContext.BroadcastMeetingType;
                    }
                }

                logger.LogInfo($"{nameof(SchedulerService)}.{nameof(UpdateMeetingAsync)}: Successfully updated meeting. meetingUri={meetingUri}, telemetryId: {telemetryId}.");
                response = null;
            }
            catch (Exception ex)
            {
                HandleException(ex, telemetryId, nameof(UpdateMeetingAsync));
            }

            return meeting;
        }

        /// <summary>
        /// Cancels the meeting by sending a body with IsCancelled set to true instead of an HTTP
        /// DELETE, and returns the response status.
        /// </summary>
        public async Task<HttpStatusCode> DeleteMeetingAsync(Uri meetingUri)
        {
            HttpResponseMessage response = null;
            var telemetryId = Guid.NewGuid().ToString();

            logger.LogInfo($"{nameof(SchedulerService)}.{nameof(DeleteMeetingAsync)}: Attempting to delete meeting: {meetingUri}, telemetryId: {telemetryId}.");

            try
            {
                await AuthenticateRequest();

                var headers = new NameValueCollection
                {
                    { "X-MS-Skype-MLC-Telemetry-Id", telemetryId }
                };

                var meetingCancelRequest = new MeetingCancelRequest() { IsCancelled = true };
                // The method flag is inverted: EnablePatchForMeetingDelete on gives isPostMethod
                // false and so PATCH; off gives POST.
                response = await this.SendRequestAsJsonAsync<MeetingCancelRequest>(!appSettings.EnablePatchForMeetingDelete, meetingUri, meetingCancelRequest, headers);

                if (!response.IsSuccessStatusCode)
                {
                    MeetingErrorMessage meetingErrorMessage;
                    if (appSettings.EnableDeserializationIssueFix)
                    {
                        meetingErrorMessage = JsonConvert.DeserializeObject<MeetingErrorMessage>(await response.Content.ReadAsStringAsync());
                    }
                    else
                    {
                        meetingErrorMessage = await response.Content.ReadAsAsync<MeetingErrorMessage>();
                    }

                    logger.LogError($"{nameof(SchedulerService)}.{nameof(DeleteMeetingAsync)}: Received an error response: {meetingErrorMessage}, telemetryId: {telemetryId}.");
                    throw new SchedulerServiceException(meetingErrorMessage, telemetryId);
                }

                logger.LogInfo($"{nameof(SchedulerService)}.{nameof(DeleteMeetingAsync)}: Successfully deleted meeting. meetingUri: {meetingUri}, telemetryId: {telemetryId}.");
            }
            catch (Exception ex)
            {
                HandleException(ex, telemetryId, nameof(DeleteMeetingAsync));
            }

            // Reached only after a success status, since every failure path throws through
            // HandleException; the caller gets whatever success code the service sent.
            return response.StatusCode;
        }

        /// <summary>
        /// Reports whether a token can be obtained for the configured Teams user; any exception is
        /// logged and turns into false instead of escaping.
        /// </summary>
        public async Task<bool> IsTeamsAccountAuthenticatedAsync()
        {
            var isAuthenticated = false;

            try
            {
                // Get the auhtenticator while verifying the installation
                var verifyInstallationAuthenticator = appSettings.EnableAuthenticatorPerRequest ? GetAuthenticator() : authenticator;

                // A null authenticator happens when per-request mode is off and the cached field
                // was never filled; the method then returns false without trying.
                if (verifyInstallationAuthenticator != null)
                {
                    // The returned user is not kept; only whether this lookup throws affects the
                    // outcome.
                    userAccountService.GetTeamsUser(appSettings.TeamsUserOID);

                    // Requests a token for the configured user and audience; the token is
                    // discarded, and reaching the next line is what counts as authenticated.
                    await verifyInstallationAuthenticator.GetAccessToken(appSettings.TeamsUserOID, appSettings.AudienceUrl);
                    isAuthenticated = true;
                }
            }
            catch (Exception e)
            {
                logger.LogError($"{nameof(SchedulerService)}.{nameof(IsTeamsAccountAuthenticatedAsync)}: Verifying installation and authentication failed with the following exception:", e);
            }

            return isAuthenticated;
        }

        /// <summary>
        /// Logs every exception with its type, telemetry id and caller name, then throws in every
        /// path: timeouts become a RequestTimeout SchedulerServiceException, a missing DLL becomes
        /// one with AdalDllMissing, and anything else is rethrown as is.
        /// </summary>
        private void HandleException(Exception ex, string telemetryId, string functionName)
        {
            var ex_type = ex.GetType().Name;
            logger.LogError($"{nameof(SchedulerService)}.{nameof(HandleException)}: Exception of Type {ex_type} happened. telemetryId: {telemetryId}, functionName: {functionName}", ex);

            // HttpClient reports its timeout as a TaskCanceledException; the 20 seconds in the
            // warning matches the client timeout set in InitalizeHttpClient.
            if (ex is TaskCanceledException)
            {
                logger.LogWarn($"{nameof(SchedulerService)}.{nameof(HandleException)}: Request was cancelled due to timeout: 20 seconds");
                throw new SchedulerServiceException(HttpStatusCode.RequestTimeout, telemetryId);
            }
            else if (ex is DllNotFoundException)
            {
                // Keeps the original exception as the inner exception alongside the status code
                // and telemetry id.
                throw new SchedulerServiceException(MeetingStatusCode.AdalDllMissing, telemetryId, ex);
            }
            else if (ex is OAuthException)
            {
                logger.LogWarn($"{nameof(SchedulerService)}.{nameof(HandleException)}: Request was cancelled due to OAuthException");
                throw ex;
            }

            throw ex;
        }

        /// <summary>
        /// Returns a fresh authenticator from the factory when per-request mode is on or nothing is
        /// cached, otherwise the cached one. Example: per-request on with a cached authenticator
        /// gives a new one on each call while the cache keeps the first.
        /// </summary>
        private IAuthenticator GetAuthenticator()
        {
            var sessionAuthenticator = appSettings.EnableAuthenticatorPerRequest || authenticator is null
                ? requestAuthenticatorFactory.GetRequestAuthenticator(AudienceUrlType.SchedulerService)
                : authenticator;

            // Fills the cache only when it is empty, so the first authenticator obtained stays
            // cached for non-per-request callers.
            authenticator ??= sessionAuthenticator;

            return sessionAuthenticator;
        }

        /// <summary>
        /// Looks up the Teams user by the configured OID on every request and hands it, with the
        /// chosen authenticator and audience URL, to the client's Authenticate extension; the
        /// caller awaits the returned task.
        /// </summary>
        private Task AuthenticateRequest()
        {
            var authenticator = GetAuthenticator();

            var teamsUser = userAccountService.GetTeamsUser(appSettings.TeamsUserOID);
            return client.Authenticate(authenticator, teamsUser, appSettings.AudienceUrl);
        }

        // isPostMethod = true => POST
        // isPostMethod = false => PATCH
        private async Task<HttpResponseMessage> SendRequestAsJsonAsync<T>(bool isPostMethod, string requestUri, T meetingRequest, NameValueCollection headers = null)
        {
            // Builds the Uri with RelativeOrAbsolute so a relative path like teams/v1/meetings
            // resolves against the client's base address.
            return await this.SendRequestAsJsonAsync<T>(
                isPostMethod: true,
                new Uri(requestUri, UriKind.RelativeOrAbsolute),
                meetingRequest,
                headers);
        }

        // isPostMethod = true => POST
        // isPostMethod = false => PATCH
        private async Task<HttpResponseMessage> SendRequestAsJsonAsync<T>(bool isPostMethod, Uri requestUri, T meetingRequest, NameValueCollection headers = null)
        {
            // Goes through the Client property, so the client is rebuilt first if it has been
            // cleared.
            var response = isPostMethod ?
                await Client.PostAsJsonAsync<T>(requestUri, meetingRequest, headers)
                : await Client.PatchAsJsonAsync<T>(requestUri, meetingRequest, headers);

            return response;
        }

        // Log the information that we want to send to scheduler service
        private void LogSchedulerServiceRequestMessageContent(MeetingRequest meetingRequest)
        {
            // Writes the request's type, times, recurrence range, PSTN flag and attendees at debug
            // level; any exception is caught and logged at debug so logging never fails a meeting
            // call.
            try
            {
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Meeting type: {meetingRequest.MeetingType}.");
                // Writes the literal text null when there is no event type instead of an empty
                // value.
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Event type: " + (meetingRequest.EventType != null ? meetingRequest.EventType : "null"));

                var meetingStartTime = meetingRequest.StartTime;
                var meetingStartTimeString = "Meeting start time: " + meetingStartTime.ToString();
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: {meetingStartTimeString}.");

                var meetingEndTime = meetingRequest.EndTime;
                var meetingEndTimeString = "Meeting end time: " + meetingEndTime.ToString();
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: {meetingEndTimeString}.");

                if (meetingRequest.EventRecurrenceRange != null)
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Meeting event recurrence start date: {meetingRequest.EventRecurrenceRange.startDate}.");
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Meeting event recurrence end date: {meetingRequest.EventRecurrenceRange.endDate}.");
                }

                if (meetingRequest.PstnConference != null)
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Is pstn enabled: value = {meetingRequest.PstnConference.IsEnabled}.");
                }

                if (meetingRequest.Participants != null && meetingRequest.Participants.Attendees != null)
                {
                    var attendees = new StringBuilder();
                    foreach (var invitee in meetingRequest.Participants.Attendees)
                    {
                        // Attendees are joined with a leading space each, so the log line reads
                        // Meeting attendees: a b c.
                        attendees.Append(" " + invitee);
                    }

                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Meeting attendees:{attendees}.");
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceRequestMessageContent)}: Scheduler service request message content logging exception: {ex}.");
            }
        }

        // Log the Scheduler service messsage headers
        private void LogSchedulerServiceMessageHeader(HttpResponseMessage response)
        {
            // Reads request headers from response.RequestMessage and response headers from
            // response; only headers that are present are logged, each by its first value.
            try
            {
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Request Message Headers.");

                IEnumerable<string> values;
                // TryGetValues returns false for a missing header, so absent headers are skipped
                // instead of throwing.
                if (response.RequestMessage.Headers.TryGetValues("X-MS-Skype-Onbehalfof", out values))
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Delegate meeting on-behalf-of header: {values.First()}.");
                }

                if (response.RequestMessage.Headers.TryGetValues("Accept-Language", out values))
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Meeting accept language header: {values.First()}.");
                }

                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Response Message Headers.");
                // The same values variable is reused for each lookup; each TryGetValues call
                // overwrites it.
                if (response.Headers.TryGetValues("X-MS-Skype-MLC-Organizer-TenantId", out values))
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Organizer tenant id: {values.First()}.");
                }

                if (response.Headers.TryGetValues("X-MS-Skype-MLC-Requestor-TenantId", out values))
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Requestor tenant id: {values.First()}.");
                }

                if (response.Headers.TryGetValues("Date", out values))
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Date: {values.First()}.");
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceMessageHeader)}: Scheduler service mmessage header logging exception: {ex}.");
            }
        }

        // Log the information retrieved from scheduler service
        private void LogSchedulerServiceResponseMessageContent(MeetingMetadata meeting)
        {
            // Writes the returned meeting's type, times, recurrence range and invitee UPNs at
            // debug level, catching any exception so the caller is not affected.
            try
            {
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Meeting type: {meeting.MeetingType}.");

                if (meeting.EventType != null)
                {
                    logger.LogDebug($"Event type: {meeting.EventType}.");
                }

                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Meeting start time: {meeting.StartTime}.");
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Meeting end time: {meeting.EndTime}.");

                if (meeting.EventRecurrenceRange != null)
                {
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Meeting event recurrence start date: {meeting.EventRecurrenceRange.startDate}.");
                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Meeting event recurrence end date: {meeting.EventRecurrenceRange.endDate}.");
                }

                if (meeting.Participants != null && meeting.Participants.Invitees != null)
                {
                    var invitees = new StringBuilder();
                    foreach (var invitee in meeting.Participants.Invitees)
                    {
                        // A null Upn on any invitee throws here and ends the invitee list; the
                        // catch below logs it.
                        invitees.Append(" " + invitee.Upn.ToString());
                    }

                    logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Meeting invitees: {invitees}.");
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug($"{nameof(SchedulerService)}.{nameof(LogSchedulerServiceResponseMessageContent)}: Scheduler service response message content logging exception: {ex}.");
            }
        }

        /// <summary>
        /// Sets up a client once per instance: base address, JSON Accept header, default If-Match,
        /// user agent and timeout.
        /// </summary>
        private void InitalizeHttpClient(HttpClient client)
        {
            client.BaseAddress = new Uri(BaseUri);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            // A default If-Match of * applies to every request on this client, including those
            // that send no ETag of their own.
            client.DefaultRequestHeaders.Add("If-Match", "*");
            var name = Assembly.GetExecutingAssembly().GetName();
            // The user agent is the executing assembly's name with a version value built by
            // ApplicationVersion.GetReconstructedVersion from the assembly version.
            client.DefaultRequestHeaders.UserAgent.Add(new System.Net.Http.Headers.ProductInfoHeaderValue(name.Name, ApplicationVersion.GetReconstructedVersion(name.Version).ToString()));
            // Requests that run longer than this end in TaskCanceledException, which
            // HandleException maps to a RequestTimeout status.
            client.Timeout = TimeSpan.FromSeconds(20);
        }
    }
}
