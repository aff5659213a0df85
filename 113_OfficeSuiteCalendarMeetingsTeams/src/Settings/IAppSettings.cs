namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Interface for all the app setting, it uses ISettingContainer abstraction to read
    /// the app settings which are settings.json, default settings and AMS settings provided to
    /// us by the user management.
    /// </summary>
    internal interface IAppSettings
    {
        /// <summary>
        /// Gets the Settings containers for the app settings
        /// </summary>
        IList<ISettingContainer> SettingsContainers { get; }

        /// <summary>
        /// Gets a value indicating whether Teams Provider is allowed
        /// </summary>
        bool IsTeamsProviderAllowed { get; }

        /// <summary>
        /// Gets a value indicating whether outlook add in is allowed
        /// </summary>
        bool AllowOutlookAddin { get; }

        /// <summary>
        /// Gets a value indicating whether private calls are allowed or not.
        /// This will control MeetNow and TeamMeeting Option.
        /// </summary>
        bool AllowPrivateMeetingScheduling { get; }

        /// <summary>
        /// Gets a value indicating whether this is a Teams or SKype meeting.
        /// </summary>
        TeamsUpgradeMode UpgradePolicyMode { get; }

        /// <summary>
        /// Gets the preferred meeting provider for the islands users where UpgradePolicyMode is
        /// <see cref="TeamsUpgradeMode.IslandsWithPreferredProvider"/>.
        /// </summary>
        PreferredMeetingProviderForIslandsMode MeetingProviderForIslandsMode { get; }

        /// <summary>
        /// Gets a value indicating whether we need to enable meeting addin
        /// </summary>
        bool EnableMeetingAddin { get; }

        /// <summary>
        /// Gets a value indicating whether we need to enable PSTN in the Add in UX.
        /// </summary>
        bool EnablePstn { get; }

        /// <summary>
        /// Gets the scheduler service url
        /// </summary>
        string SchedulerServiceUrl { get; }

        /// <summary>
        /// Gets the token audience url used for scheduler service.
        /// The audience identifies the recipient of the token.
        /// </summary>
        string AudienceUrl { get; }

        /// <summary>
        /// Gets the token audience used for fetching meeting artifactss.
        /// The audience identifies the recipient of the token.
        /// </summary>
        string ArtifactsAudienceId { get; }

        /// <summary>
        /// Gets the url that should be pinged to get the meeting artifacts.
        /// </summary>
        string ArtifactsBaseUrl { get; }

        /// <summary>
        /// Gets the Meeting templates description path.
        /// </summary>
        string MeetingTemplatesDescriptionPath { get; }

        /// <summary>
        /// Gets the Meeting templates options path.
        /// </summary>
        string MeetingTemplatesUpdateOptionsPath { get; }

        /// <summary>
        /// Gets a value indicating whether meeting templates is enabled or not.
        /// </summary>
        bool EnableMeetingTemplates { get; }

        /// <summary>
        /// Gets a value indicating whether tenant templates are included or not.
        /// </summary>
        bool IncludeTenantTemplates { get; }

        /// <summary>
        /// Gets a value indicating whether protected meeting is enabled or not.
        /// </summary>
        bool EnableProtectedMeeting { get; }

        /// <summary>
        /// Gets a value indicating whether webinar is enabled or not.
        /// </summary>
        bool EnableWebinar { get; }

        /// <summary>
        /// Gets a value indicating whether town hall is enabled or not.
        /// </summary>
        bool EnableTownHall { get; }

        /// <summary>
        /// Gets a value indicating whether virtual appointment is enabled or not.
        /// </summary>
        bool EnableVirtualAppointment { get; }

        /// <summary>
        /// Gets a value indicating whether B2C templates are enabled in inspector.
        /// </summary>
        bool EnableB2CTemplatesInInspector { get; }

        /// <summary>
        /// Gets a value indicating whether EDU templates are enabled in inspector.
        /// </summary>
        bool EnableEduTemplates { get; }

        /// <summary>
        /// Gets the valid EDU categories list.
        /// </summary>
        string[] ValidEduCategoryList { get; }

        /// <summary>
        /// Gets the filtered template id list.
        /// </summary>
        string[] FilteredTemplateIdList { get; }

        /// <summary>
        /// Gets a value indicating whether by pass enable EDU templates.
        /// </summary>
        bool ByPassEnableEduTemplates { get; }

        /// <summary>
        /// Gets the AMS middle tier web service endpoint.
        /// </summary>
        string MiddleTierServiceUrl { get; }

        /// <summary>
        /// Gets a value indicating whether to resubscribe appointment send events for supporting upgrade meeting.
        /// </summary>
        bool EnableResubscribeAppointmentSendEventsForUpgradeMeeting { get; }

        /// <summary>
        /// Gets the token audience used for AMS middle tier service.
        /// The audience identifies the recipient of the token.
        /// </summary>
        string MiddleTierAudienceUrl { get; }

        /// <summary>
        /// Gets a value indicating whether to enable a mechanism which uses the endpoints from loaded auth service settings.
        /// </summary>
        bool EnableUsingEndpointFromAuthService { get; }

        /// <summary>
        /// Gets a value indicating whether to use endpoints from auth service settings.
        /// </summary>
        bool EnableArtifactsEndpointFromAuthService { get; }

        /// <summary>
        /// Gets the Directory location for file caching.
        /// </summary>
        string FileCacheDirectory { get; }

        /// <summary>
        /// Gets the Directory location for MeetNow file caching.
        /// </summary>
        string MeetNowCacheDirectory { get; }

        /// <summary>
        /// Gets the Directory location for delegate meeting file caching.
        /// </summary>
        string DelegateMeetingCacheBaseLocation { get; }

        /// <summary>
        /// Gets the app local location for meeting addin files.
        /// </summary>
        string MeetingAddinRootCacheDirectory { get; }

        /// <summary>
        /// Gets a value indicating whether for enabling local meeting template caching.
        /// </summary>
        bool EnableMeetingTemplatesCaching { get; }

        /// <summary>
        /// Gets the file name in which we need to save the settings.
        /// </summary>
        string ConfigCacheName { get; }

        /// <summary>
        /// Gets the endpoint's expiration delay in seconds which will overridden the endpoint in the cache config file.
        /// </summary>
        int EndpointOverrideExpirationDelay { get; }

        /// <summary>
        /// Gets the tenantId mapping's expiration delay in seconds. In other words, how frequently to update the entire map.
        /// </summary>
        int TenantIdMapExpirationDelay { get; }

        /// <summary>
        /// Gets the Aria token.
        /// </summary>
        string AriaToken { get; }

        /// <summary>
        /// Gets a value indicating whether data boundary supported.
        /// </summary>
        bool EnableDataBoundarySupport { get; }

        /// <summary>
        /// Gets a value SfBLoadBehavior.
        /// </summary>
        int SfBLoadBehavior { get; }

        /// <summary>
        /// Gets a value indicating whether to retry network calls that fail for DataBoundary.
        /// </summary>
        bool EnableDataBoundaryRequestRetry { get; }

        /// <summary>
        /// Gets the aria collector url.
        /// </summary>
        string AriaCollectorUrl { get; }

        /// <summary>
        /// Gets the teams version.
        /// </summary>
        string TeamsVersion { get; }

        /// <summary>
        /// Gets the teams environment.
        /// </summary>
        string TeamsEnvironment { get; }

        /// <summary>
        /// Gets the teams ring.
        /// </summary>
        string TeamsRing { get; }

        /// <summary>
        /// Gets the language decimal.
        /// </summary>
        int Language { get; }

        /// <summary>
        /// Gets a value indicating whether SSO is enabled or not.
        /// </summary>
        bool EnableSso { get; }

        /// <summary>
        /// Gets a value indicating whether to pre fetch the meeting addin.
        /// </summary>
        bool EnableMeetingAddinPrefetch { get; }

        /// <summary>
        /// Gets a value indicating whether to prefetch the delegate meeting.
        /// </summary>
        bool EnableDelegateMeetingPrefetch { get; }

        /// <summary>
        /// Gets a value indicating whether to allow prefetching of delegate meeting.
        /// It's based on license check and the setting above EnableDelegateMeetingPrefetch.
        /// </summary>
        bool IsAllowedToPrefetchDelegateMeeting { get; }

        /// <summary>
        /// Gets the meeting addin cache expiry in days.
        /// </summary>
        int MeetingAddinCacheExpiryInDays { get; }

        /// <summary>
        /// Gets the meeting addin delegate cache expiry in days.
        /// </summary>
        int MeetingAddinDelegateCacheExpiryInDays { get; }

        /// <summary>
        /// Gets the meeting addin meetnow cache expiry in days.
        /// </summary>
        int MeetingAddinMeetNowCacheExpiryInDays { get; }

        /// <summary>
        /// Gets the meeting addin cache init timer in seconds.
        /// </summary>
        int MeetingAddinCacheInitTimerInSeconds { get; }

        /// <summary>
        /// Gets the meetingAddin cache minimum created time.
        /// </summary>
        DateTime MeetingAddinCacheMinimumCreatedTime { get; }

        /// <summary>
        /// Gets a value indicating whether to skip scheduler call based on ecs 1.0 for meeting occurrence update.
        /// </summary>
        bool EnableSkipSchedulerForMeetingOccurrenceUpdate { get; }

        /// <summary>
        /// Gets the update meeting rety counts.
        /// </summary>
        int UpdateMeetingRetryCounts { get; }

        /// <summary>
        /// Gets a value indicating whether to enable user comparison logging between Teams and Organizer account.
        /// </summary>
        bool EnableTeamsAndOrganizerAccountTenantComparison { get; }

        /// <summary>
        /// Gets a value indicating whether to enable sending telemetry to AriaAPI instead of LogManger.
        /// </summary>
        bool EnableTelemetryUsingMsoAriaTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to on custom addon version captured in telemetry data.
        /// </summary>
        bool EnableCustomAddinVersionInTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to enable concurrent task manager telemetry.
        /// </summary>
        bool EnableConcurrentTaskManagerTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether user is logged in or not.
        /// </summary>
        bool IsUserLoggedInToTeams { get; }

        /// <summary>
        /// Gets the teams device Id.
        /// </summary>
        string TeamsDeviceId { get; }

        /// <summary>
        /// Gets the teams user Id.
        /// </summary>
        string TeamsUserOID { get; }

        /// <summary>
        /// Gets the teams machine Id.
        /// </summary>
        string TeamsMachineId { get; }

        /// <summary>
        /// Gets the teams desktop session Id.
        /// </summary>
        string TeatordaNoSessionId { get; }

        /// <summary>
        /// Gets a value indicating whether to enable support for O365 group calendar.
        /// </summary>
        bool EnableSupportForO365GroupCalendar { get; }

        /// <summary>
        /// Gets a value indicating whether to enable custom number of connections.
        /// </summary>
        bool EnableCustomConnectionLimit { get; }

        /// <summary>
        /// Gets the custom limit of connections.
        /// </summary>
        int CustomConnectionLimit { get; }

        /// <summary>
        /// Gets the owner resolution available modes for meeting.
        /// </summary>
        UserResolverType OwnerResolutionModes { get; }

        /// <summary>
        /// Gets a value indicating whether to check calendar permissions for scheduling.
        /// </summary>
        bool CheckCalendarPermissionsForScheduling { get; }

        /// <summary>
        /// Gets a value indicating whether to check calendar permissions for scheduling meet now meetings.
        /// </summary>
        bool CheckCalendarPermissionsForMeetNow { get; }

        /// <summary>
        /// Gets a value indicating whether to enable model refresh after meeting options closed.
        /// </summary>
        bool EnableMeetingModelRefreshAfterMeetingOptionsClose { get; }

        /// <summary>
        /// Gets a value indicating whether to enable asynchronous meeting cancellation.
        /// </summary>
        bool EnableAsyncMeetingCancel { get; }

        /// <summary>
        /// Gets a value indicating whether to enable asynchronous meeting update.
        /// </summary>
        bool EnableAsyncMeetingUpdate { get; }

        /// <summary>
        /// Gets a value indicating whether to report accurate load time.
        /// </summary>
        bool ReportAccurateLoadTime { get; }

        /// <summary>
        /// Gets the interval for the accurate event load time reporter timer. Measured in seconds.
        /// </summary>
        int AccurateLoadTimeReporterTimerInterval { get; }

        /// <summary>
        /// Gets the maximum number of events to read from Outlook.
        /// No more than this number of events are loaded from Outlook. This is to prevent deadlocks.
        /// </summary>
        int MaxOutlookEventsToRead { get; }

        /// <summary>
        /// Gets the teams user Upn.
        /// </summary>
        string TeamsUserUpn { get; }

        /// <summary>
        /// Gets the home user Upn.
        /// </summary>
        string HomeUserUpn { get; }

        /// <summary>
        /// Gets a value indicating whether to eenable join from addin.
        /// </summary>
        bool EnableJoinFromAddin { get; }

        /// <summary>
        /// Gets a value indicating whether to ensure that the join url is encoded.
        /// </summary>
        bool EnsureJoinUrlEncoded { get; }

        /// <summary>
        /// Gets a value indicating whether to enable on behalf of scheduling.
        /// </summary>
        bool EnableOnBehalfOfScheduling { get; }

        /// <summary>
        /// Gets a value indicating whether to check delegate permissions for scheduling.
        /// </summary>
        bool CheckDelegatePermissionsForScheduling { get; }

        /// <summary>
        /// Gets a value indicating whether to release com objects.
        /// </summary>
        bool ReleaseComObjects { get; }

        /// <summary>
        /// Gets a value indicating whether to bypass browser for join.
        /// </summary>
        bool BypassBrowserForJoin { get; }

        /// <summary>
        /// Gets a value indicating whether to block scheduling a Teams meeting on a legacy Skype for Business meeting.
        /// </summary>
        bool BlockSchedulingTeamsMeetingOnSfbMeeting { get; }

        /// <summary>
        /// Gets a value indicating whether to renew expired cached meetings.
        /// </summary>
        bool RenewExpiredCachedMeetings { get; }

        /// <summary>
        /// Gets the amount of time in minutes before cache expiry to start renewing.
        /// </summary>
        int CacheRenewalStartTimeBeforeExpiry { get; }

        /// <summary>
        /// Gets the time difference in hours until the cache expiry that a delegate meeting should be created in advance.
        /// </summary>
        int DelegateCacheRenewInHoursBeforeExpiry { get; }

        /// <summary>
        /// Gets the delegate meeting cache minimum create time in UTC.
        /// </summary>
        DateTime DelegateMeetingCacheMinCreateTime { get; }

        /// <summary>
        /// Gets a value indicating whether to enable a Teams meeting for SIP Enabled Devices.
        /// </summary>
        bool EnableTeamsMeetingForSipDevices { get; }

        /// <summary>
        /// Gets a value indicating whether to enable a Teams meeting for Skype rooms that have Video Teleconferencing, Conference Room and Audio Only add ons.
        /// </summary>
        bool EnableTeamsMeetingForVtcConfRoomDevices { get; }

        /// <summary>
        /// Gets a value indicating whether to pass email address using property accessor.
        /// </summary>
        bool EnableEmailAddressThroughPropertyAccessor { get; }

        /// <summary>
        /// Gets a value indicating whether to selectively display different errors messages on sending meeting request based on the error.
        /// </summary>
        /// <remarks>
        /// This setting is going to govern those messages as well.
        /// Hence, even in the absence of this setting, some messages are going to display, but the text wibe generic.
        /// With the setting, those messages will be specific.
        /// </remarks>
        bool EnableBlockingSendMeetingOperation { get; }

        /// <summary>
        /// Gets a value indicating whether to enable SchedulerServiceException flow.
        /// </summary>
        bool EnableBlockingBasedOnSchedulerServiceException { get; }

        /// <summary>
        /// Gets a value indicating whether to enable HttpRequestException flow.
        /// </summary>
        bool EnableBlockingBasedOnHttpRequestException { get; }

        /// <summary>
        /// Gets a value indicating whether to enable OAuthException flow.
        /// </summary>
        bool EnableBlockingBasedOnOAuthException { get; }

        /// <summary>
        /// Gets a value indicating whether to enable ServerError flow.
        /// </summary>
        bool EnableBlockingBasedOnServerError { get; }

        /// <summary>
        /// Gets a value indicating whether to enable SslError flow.
        /// </summary>
        bool EnableBlockingBasedOnSslError { get; }

        /// <summary>
        /// Gets a value indicating whether to enable GenericError flow.
        /// </summary>
        bool EnableBlockingBasedOnGenericError { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Web exception flow.
        /// </summary>
        bool EnableBlockingBasedOnWebException { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Network error exception flow.
        /// </summary>
        bool EnableBlockingBasedOnNetworkError { get; }

        /// <summary>
        /// Gets a value indicating whether to enable admission type in meeting request.
        /// </summary>
        bool EnableAdmissionTypeInMeetingRequest { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Teams and Outlook accounts comparison..
        /// </summary>
        bool EnableTeamsAccountComparison { get; }

        /// <summary>
        /// Gets a value indicating whether to get userId from settings file..
        /// </summary>
        bool EnableGetUserIdFromSettingsFile { get; }

        /// <summary>
        /// Gets a value indicating whether to show warning on Teams account comparisoin fail..
        /// </summary>
        bool ShowWarningOnTeamsAccountComparisionFail { get; }

        /// <summary>
        /// Gets the Adal dll version.
        /// </summary>
        string AdalVersion { get; }

        /// <summary>
        /// Gets the Adal authority.
        /// </summary>
        string Adal2Authority { get; }

        /// <summary>
        /// Gets the Adal client id.
        /// </summary>
        string Adal2ClientID { get; }

        /// <summary>
        /// Gets the Adal redirect uri.
        /// </summary>
        string Adal2RedirectUri { get; }

        /// <summary>
        /// Gets a value indicating whether to enable patch operation for Broadcasting Meetings
        /// </summary>
        bool EnablePatchForBroadcast { get; }

        /// <summary>
        /// Gets Default Thread Role For Broadcasting Meeting
        /// </summary>
        string DefaultThreadRoleBroadcast { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Update Meeting Patch API\Update Participants.
        /// </summary>
        bool EnableUpdateMeetingPatchAPI { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Selection Change Background Operations.
        /// </summary>
        bool EnableSelectionChangeBackgroundInvalidate { get; }

        /// <summary>
        /// Gets a value indicating whether to enable stamping p-stn properties on Teams meeting.
        /// </summary>
        bool EnableStampingPstnProperties2 { get; }

        /// <summary>
        /// Gets a value indicating whether to enable TLS2 security protocol.
        /// </summary>
        bool EnableTLS2ByDefault { get; }

        /// <summary>
        /// Gets a value indicating whether to enable stamping jointUrl in MSO_StringProperty of Appointment and detect changes.
        /// </summary>
        bool EnableStampingJoinUrlInMso { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Registry key/Join launcher based join flow.
        /// </summary>
        bool EnableJoinLauncherParameters { get; }

        /// <summary>
        /// Gets a value indicating whether to enable lobby options for add-in scenario
        /// </summary>
        bool EnableLobbyOptionsForAddin { get; }

        /// <summary>
        /// Gets a value indicating whether or not to disable the new serialization and deserialization logic and revert back to the old one that had this bug
        /// </summary>
        bool EnableDeserializationIssueFix { get; }

        /// <summary>
        /// Gets a value indicating whether or not the scheduling service is returning a join url that is different from the join url in the meeting options
        /// </summary>
        bool MeetingUrlMismatch { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable office data controls.
        /// </summary>
        bool EnableOfficeDataControls { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable Anon join bypass
        /// </summary>
        bool EnableAnonJoinBypass { get; }

        /// <summary>
        /// Gets default diagnostic level
        /// </summary>
        DataControlDiagnosticLevel DefaultDiagnosticLevel { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable get join url from Meeting Blob for Outlook Safelink Join
        /// </summary>
        bool EnableGetJoinUrlFromMeetingItemForMSO { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable scheduling service error codes
        /// </summary>
        bool EnableSchedulingServiceErrorCodes { get; }

        /// <summary>
        /// Gets a value indicating whether or not to invalidate auth context on sign out.
        /// </summary>
        bool EnableAuthContextInvalidateOnSignOut { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable Outlook Safelinks for Appointment Item
        /// </summary>
        bool EnableMSOSafelinkJoinUrlForMeetingItem { get; }

        /// <summary>
        /// Gets the minimum version of Outlook that supports safelinks in appointment items.
        /// </summary>
        string OutlookSafelinkMinVersion { get; }

        /// <summary>
        /// Gets a value indicating whether or not to update invitee list for Emoji support
        /// </summary>
        bool EnableParticipantsInInviteeList { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable delegate scenario with rest base shared calendar
        /// </summary>
        bool EnableDelegateFixForRESTBasedSharedCalendar { get; }

        /// <summary>
        /// Gets a value indicating whether or not to move MeetingOptions to the browser
        /// </summary>
        bool EnableNavigateMOToBrowser { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable sanitization of the join url
        /// </summary>
        bool EnableSanitizeJoinUrl { get; }

        /// <summary>
        /// Gets the list of host domains that we consider valid as part of join url sanitization.
        /// </summary>
        string[] HostDomainList { get; }

        /// <summary>
        /// Gets the list of join url domains that are currently not supported.
        /// </summary>
        string[] UnsupportedJoinUrlDomainList { get; }

        /// <summary>
        /// Gets a value indicating whether or not to use HTTP Post to change the meeting type
        /// </summary>
        bool EnableUsePostOnMeetingTypeChange { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable sensitivity label for Teams meeting request
        /// </summary>
        bool EnableSensitivityLabelOnMeetingRequest { get; }

        /// <summary>
        /// Gets the sensitivity label footer URL configuration
        /// </summary>
        string SensitivityLabelFooter { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable invalidating the cached Meetings when signing out.
        /// </summary>
        bool EnableCacheInvalidateOnSignOut { get; }

        /// <summary>
        /// Gets a value indicating whether or not to allow updates to proceed if there is a mismatch between the urls in meetinginfo and the url in the meeting blob and
        /// they both refer to the current meeting
        /// </summary>
        bool EnableBlockingUpdateMeetingOnMeetingUrlMismatch { get; }

        /// <summary>
        /// Gets a value indicating whether or not to match on the meetup-join url in the meeting blob.
        /// </summary>
        bool EnableMatchOnMeetupJoinInMeetingBlob { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable WAM request authenticator.
        /// </summary>
        bool EnableWAMRequestAuthenticator { get; }

        /// <summary>
        /// Gets the WAM Web Account provider ID.
        /// </summary>
        string WebAccountProviderId { get; }

        /// <summary>
        /// Gets the WAM authority.
        /// </summary>
        string WAMAuthority { get; }

        /// <summary>
        /// Gets the min OS build number for WAM.
        /// </summary>
        int MinWAMOSBuildNumber { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Authenticator per request.
        /// </summary>
        bool EnableAuthenticatorPerRequest { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable WAM access token validation.
        /// </summary>
        bool EnableWAMSyncAuthValidation { get; }

        /// <summary>
        /// Gets a value indicating whether to enable one auth request authenticator.
        /// </summary>
        bool EnableOneAuthRequestAuthenticator { get; }

        /// <summary>
        /// Gets onAuth account Id key.
        /// </summary>
        string OneAuthAccountIdKey { get; }

        /// <summary>
        /// Gets onAuth account Id.
        /// </summary>
        string OneAuthAccountId { get; }

        /// <summary>
        /// Gets native WAM auth key
        /// </summary>
        string NativeWamKey { get; }

        /// <summary>
        /// Gets native WAM auth value
        /// </summary>
        string NativeWam { get; }

        /// <summary>
        /// Gets a value indicating whether to enable fallback OneAuth request authenticator.
        /// </summary>
        bool EnableFallbackOneAuthRequestAuthenticator { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable OneAuth access token validation.
        /// </summary>
        bool EnableOneAuthSyncValidation { get; }

        /// <summary>
        /// Gets a value indicating whether or not to toggle OAuth Outlook Restart Message
        /// </summary>
        bool EnableOAuthOutlookRestartMessage { get; }

        /// <summary>
        /// Gets a value indicating whether or not to toggle new OAuth Error Messages for Outlook and Teams
        /// </summary>
        bool EnableNewOAuthErrorMessage { get; }

        /// <summary>
        /// Gets a value indicating whether or not to log teams user's HKCU Hive.
        /// </summary>
        bool EnableLogTeamsRegistryHive { get; }

        /// <summary>
        /// Gets Logging Level
        /// </summary>
        LogLevel LoggingLevel { get; }

        /// <summary>
        /// Gets a value indicating whether to disable aria telemetry
        /// </summary>
        bool DisableAriaTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to enable json contract resolver
        /// </summary>
        bool EnableJsonContractResolver { get; }

        /// <summary>
        /// Gets a value indicating whether to enable embedded MO
        /// </summary>
        bool EnableEmbeddedMeetingOptions { get; }

        /// <summary>
        /// Gets a value indicating whether or not to skip printing MAPI properties
        /// </summary>
        bool EnableDoNotPrintMapiProperty { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable the inspector release fix
        /// </summary>
        bool EnableInspectorReleaseFix { get; }

        /// <summary>
        /// Gets a value indicating whether or not to enable delegation check on appointment in another user's calendar
        /// </summary>
        bool DisableDelegationCheckOnFOthersAppt { get; }

        /// <summary>
        /// Block Creation of teams meeting on occurrences of non-teams recurring series
        /// </summary>
        bool BlockTeamsMeetingOnOccurence { get; }

        /// <summary>
        /// Gets a value indicating whether EMO is authenticated or not
        /// </summary>
        bool EnableAuthForEmbeddedMeetingOptions { get; }

        /// <summary>
        /// Gets specific meeting options version produced by Teams
        /// </summary>
        string SpecificMeetingOptionsVersion { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Invitees list just between Teams-clients
        /// </summary>
        bool EnableClientSideInviteeList { get; }

        /// <summary>
        /// Gets a value indicating whether Feature for third party provider validation enabled
        /// </summary>
        bool EnableThirdPartyProviderValidation { get; }

        /// <summary>
        /// Gets meeting options domain override if present
        /// </summary>
        string MeetingOptionsDomainOverride { get; }

        /// <summary>
        /// Gets additional meeting options debug query string parameters
        /// </summary>
        string MeetingOptionsDebugQsps { get; }

        /// <summary>
        /// Gets a value indicating whether meeting options version check requests to Teams for first tab navigation
        /// </summary>
        bool EnableMeetingOptionsRingFromTeams { get; }

        /// <summary>
        /// Gets alternative audience URL needed for generating token if the old array no longer works.
        /// This can be any hardcoded 3006 dll middle tier endpoint.
        /// </summary>
        string MiddleTierAltAudienceUrl { get; }

        /// <summary>
        /// Gets AzureMiddle Tier Base URL (with protocol and domain)
        /// </summary>
        string AuthZBaseUrl { get; }

        /// <summary>
        /// Gets AzureMiddle Tier Path (with slash at the beginning)
        /// </summary>
        string AuthZPath { get; }

        /// <summary>
        /// Gets a value indicating whether to attach the TS Auth Cookie when navigating to the meeting options page
        /// </summary>
        bool EnableTSAuthCookieForMeetingOptions { get; }

        /// <summary>
        /// Gets a value indicating whether to enable MeetNow Prefetch.
        /// </summary>
        bool EnableMeetNowPrefetch { get; }

        /// <summary>
        /// Gets a value indicating the minimum meeting options version number to check
        /// </summary>
        string MinStableTeamsAddinEMOVersion { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Every meeting online.
        /// </summary>
        bool EnableEveryMeetingOnline { get; }

        /// <summary>
        /// Gets a value indicating whether to enable EMO check for Appointment Item.
        /// </summary>
        bool EnableEMOCheckOnAppointmentItem { get; }

        /// <summary>
        /// Gets the Outlook setting data registry sub key.
        /// </summary>
        string OutlookSettingDataRegSubKey { get; }

        /// <summary>
        /// Gets the Outlook setting EMO registry key.
        /// </summary>
        string OutlookSettingEMORegKey { get; }

        /// <summary>
        /// Gets a value indicating whether to perform AccountComparasion by the user Id
        /// This is used to avoid case sensitive difference on emails.
        /// </summary>
        bool EnableAccountComparisonById { get; }

        /// <summary>
        /// Gets the url of the cloud AD instance the app is configured to use.
        /// This will be used in SSO(Single-Sgn-on) scenario.
        /// </summary>
        string AadInstance { get; }

        /// <summary>
        /// Gets a value indicating whether to enable EMO Tenant Comparison.
        /// </summary>
        bool EnableTenantComparison { get; }

        /// <summary>
        /// Gets a value indicating whether to upgrade plain meeting,
        /// Upgrade plain meeting is the process of converting an appointment with a join url
        /// to a teams meeting
        /// </summary>
        bool EnableUpgradePlainMeeting { get; }

        /// <summary>
        /// Gets a value indicating whether to upgrade split meeting.
        /// </summary>
        bool EnableUpgradeSplitMeeting { get; }

        /// <summary>
        /// Gets a value indicating whether to disable EMO in account comparison failure scenario.
        /// </summary>
        bool DisableEMOOnAccountComparisonFailure { get; }

        /// <summary>
        /// Gets the embedded meeting options skin.
        /// </summary>
        string EmbeddedMeetingOptionsSkin { get; }

        /// <summary>
        /// Gets the embedded meeting options agent.
        /// </summary>
        string EmbeddedMeetingOptionsAgent { get; }

        /// <summary>
        /// Gets a value indicating whether to enable using the current build reg key instead of the legacy regkey.
        /// </summary>
        bool EnableUseCurrentBuildRegistryKey { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling EMO for delegates .
        /// </summary>
        bool EnableEMOForDelegates { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling removel of EMO for sent items.
        /// </summary>
        bool EnableRemoveEMOForSentItems { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling appointment to meeting conversion.
        /// </summary>
        bool EnableAppointmentToMeetingConversion { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling removing of Teams meeting on cleared blob.
        /// </summary>
        bool EnableRemoveTeamsMeetingOnClearedBlob { get; }

        /// <summary>
        /// Gets a value indicating whether for getting full application directory path.
        /// </summary>
        bool EnableGetFullApplicationDirectoryPath { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling removing of Teams meeting on cleared blob for sent items.
        /// </summary>
        bool EnableRemoveTeamsMeetingOnClearedBlobForSentItems { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling sending create for occurrence of non teams series.
        /// </summary>
        bool EnableSendingCreateForOccurrenceOfNonTeamsSeries { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling clearing of Teams meeting properties on discarding draft.
        /// </summary>
        bool EnableClearAppointmentPropertiesOnDiscardedDraft { get; }

        /// <summary>
        /// Gets a value indicating whether to for enabling removing of Teams meeting on cancel invitation.
        /// </summary>
        bool EnableRemovingTeamsMeetingOnCancelInvitation { get; }

        /// <summary>
        /// Gets a value indicating whether to disable EMO on don't host online click.
        /// </summary>
        bool DisableEMOOnDontHostOnlineClick { get; }

        /// <summary>
        /// Gets a value indicating whether to block web browser shortcuts.
        /// </summary>
        bool EnableBlockingWebBrowserShortcuts { get; }

        /// <summary>
        /// Gets a value indicating whether to enable speedy meetings.
        /// </summary>
        bool EnableSpeedyMeetings { get; }

        /// <summary>
        /// Gets the minimum Outlook version that supports EMO.
        /// </summary>
        string OutlookEMOMinVersion { get; }

        /// <summary>
        /// Gets a value indicating whether to compare against the minimum Outlook version for EMO.
        /// </summary>
        bool EnableEMOMinOutlookVersionComparison { get; }

        /// <summary>
        /// Gets a value indicating whether to log the conversation id when removing the meeting blob.
        /// </summary>
        bool EnableConversationIdTelemetryForRemoveMeetingBlob { get; }

        /// <summary>
        /// Gets the Outlook calendar option registry path.
        /// </summary>
        string OutlookCalendarOptionRegPath { get; }

        /// <summary>
        /// Gets the Outlook policies calendar option registry path.
        /// </summary>
        string OutlookPoliciesCalendarOptionRegPath { get; }

        /// <summary>
        /// Gets the Outlook shorten events registry key.
        /// </summary>
        string OutlookShortenEventsRegKey { get; }

        /// <summary>
        /// Gets the Outlook shorten events value.
        /// </summary>
        string OutlookShortenEvents { get; }

        /// <summary>
        /// Gets the end early short registry key.
        /// </summary>
        string EndEarlyShortRegKey { get; }

        /// <summary>
        /// Gets the end early short value.
        /// </summary>
        int EndEarlyShort { get; }

        /// <summary>
        /// Gets the end early long registry key.
        /// </summary>
        string EndEarlyLongRegKey { get; }

        /// <summary>
        /// Gets the end early long value.
        /// </summary>
        int EndEarlyLong { get; }

        /// <summary>
        /// Gets a value indicating whether to store the Teams meeting url on Outlook.
        /// </summary>
        bool EnableStoringTeamsMeetingUrlOnOutlook { get; }

        /// <summary>
        /// Gets a value indicating whether to remove the Teams meeting url from Outlook.
        /// </summary>
        bool EnableRemovingTeamsMeetingUrlFromOutlook { get; }

        /// <summary>
        /// Gets the default adjustment in minutes for short meetings.
        /// </summary>
        int DefaultShortMeetingAdjustmentMinutes { get; }

        /// <summary>
        /// Gets the default adjustment in minutes for long meetings.
        /// </summary>
        int DefaultLongMeetingAdjustmentMinutes { get; }

        /// <summary>
        /// Gets a value indicating whether EMO checks if the appointment is for an attendee.
        /// </summary>
        bool EMOCheckIfAppointemntIsForAttendee { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the maximum invitee count.
        /// </summary>
        bool EnableInviteMaxCount { get; }

        /// <summary>
        /// Gets the maximum invitee count.
        /// </summary>
        int MaxInviteeCount { get; }

        /// <summary>
        /// Gets a value indicating whether to add the default proxy configuration on auth proxy failure.
        /// </summary>
        bool EnableAddDefaultProxyConfigOnAuthProxyFailure { get; }

        /// <summary>
        /// Gets a value indicating whether to enable creation origin telemetry.
        /// </summary>
        bool EnableCreationOriginTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the variant size fix.
        /// </summary>
        bool EnableVariantSizeFix { get; }

        /// <summary>
        /// Checks whether EMO is enabled.
        /// </summary>
        /// <returns>True if EMO is enabled.</returns>
        bool IsEMOEnabled();

        /// <summary>
        /// Gets a value indicating whether to enable webview2 for meeting options.
        /// </summary>
        bool EnableWebview2MeetingOptions { get; }

        /// <summary>
        /// Gets a value indicating whether to enable refactoring meeting options.
        /// </summary>
        bool EnableRefactoringMeetingOptions { get; }

        /// <summary>
        /// Gets a value indicating whether to enable escaping Url during validation.
        /// </summary>
        bool EnableEscapingUrlDuringValidation { get; }

        /// <summary>
        /// Gets a value indicating whether to enable rest calendar telemetry.
        /// </summary>
        bool EnableRestCalendarTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the remove Teams meeting button.
        /// </summary>
        bool EnableRemoveTeamsMeetingButton { get; }

        /// <summary>
        /// Gets a value indicating whether to enable checking for call longer than a day.
        /// </summary>
        bool EnableCheckForMoreThanADayEvent { get; }

        /// <summary>
        /// Gets a value indicating whether enable EMO FRE on create.
        /// </summary>
        bool EnableEMOFREOnCreate { get; }

        /// <summary>
        /// Gets a value indicating whether enable EMO FRE on remove.
        /// </summary>
        bool EnableEMOFREOnRemove { get; }

        /// <summary>
        /// Gets a value indicating whether enable EMO to navigate external users 
        /// to basic consumer meeting options page from browser.
        /// </summary>
        bool EnableSendExternalUsersToMO { get; }

        /// <summary>
        /// Gets a value indicating whether to enable scheduler service http client disposed fix.
        /// </summary>
        bool EnableSchedulerServiceHttpClientDisposedFix { get; }

        /// <summary>
        /// Gets a value indicating whether to use the body format to determine the blob format.
        /// </summary>
        bool EnableUseBodyFormatToDetermineBlobFormat { get; }

        /// <summary>
        /// Gets a value indicating whether to enable remove teams meeting outside of settings button
        /// </summary>
        bool EnableRemoveTeamsMeetingOutsideOfSettings { get; }

        /// <summary>
        /// Gets a value indicating whether to make changes to schedulingservice helper to disable patch call for delete
        /// </summary>
        bool EnablePatchForMeetingDelete { get; }

        /// <summary>
        /// Gets a value indicating whether Gets if Safe DesktopConfig should be used to protect against hacked key value pair injection.
        /// </summary>
        bool EnableUseSafeDesktopConfigContainer { get; }

        /// <summary>
        /// Gets a value indicating whether to send tenant hint along with the scheduler service call
        /// </summary>
        string TeamsUserTID { get; }

        /// <summary>
        /// Gets a value indicating the setting for Scheduler service request timeout in seconds
        /// </summary>
        int SchedulerServiceRequestTimeout { get; }

        /// <summary>
        /// Gets a value indicating whether to enable additional authentication validation (to ensure Token wouldn't expire in the middle of operation)
        /// </summary>
        bool EnableValidateAuthDuringMeetingCreate { get; }

        /// <summary>
        /// Gets a value indicating the delay (in milliseconds) to be used for PATCH calls
        /// </summary>
        int SchedulingServicePatchDelay { get; }

        /// <summary>
        /// Gets a value indicating whether to enable delayed retry on Update after initial failure to Update
        /// </summary>
        bool EnableDelayRetryOnUpdate { get; }

        /// <summary>
        /// Gets a value indicating whether to default the recipient address to the recipient's SMTP address
        /// </summary>
        bool DefaultRecipientAddressToSmtpAddress { get; }

        /// <summary>
        /// Gets a value indicating the Teams Data Boundary based request retry delay (in milliseconds)
        /// </summary>
        int TeamsDataBoundaryRequestRetryDelay { get; }

        /// <summary>
        /// Gets a value indicating whether to disable EMO when TPMP.COMAdd In is present
        /// </summary>
        bool DisableEmoWhenTPMPComAddinPresent { get; }

        /// <summary>
        /// Gets list of COM Add In names that are known TPMP.COMAdds
        /// </summary>
        string[] KnownTPMPComAddList { get; }

        /// <summary>
        /// Gets a value indicating whether to enable license check to send Teams Premium Property.
        /// </summary>
        bool EnableLicenseCheckForTeamsPremium { get; }

        /// <summary>
        /// Gets a value indicating whether to enable TLS2 security protocol for all released Outlook versions.
        /// </summary>
        bool EnableTLS2ByDefaultGlobal { get; }

        /// <summary>
        /// Gets a value indicating web account id.
        /// </summary>
        string WebAccountId { get; }

        /// <summary>
        /// Gets a value indicating whether the add online meeting first run info was shown.
        /// </summary>
        bool IsAddOnlineMeetingFirstRunInfoShown { get; }

        /// <summary>
        /// Gets a value indicating whether the remove online meeting first run info was shown.
        /// </summary>
        bool IsRemoveOnlineMeetingFirstRunInfoShown { get; }

        /// <summary>
        /// Gets a value indicating whether private Meet Now is allowed.
        /// </summary>
        bool AllowPrivateMeetNow { get; }

        /// <summary>
        /// Gets the id of the last read record.
        /// </summary>
        long LastReadRecordId { get; }

        /// <summary>
        /// Gets a value indicating whether to disable the connection timing error fix.
        /// </summary>
        bool DisableOnConnectionTimingErrorFix { get; }

        /// <summary>
        /// Gets a value indicating whether to update Skype Teams properties only on create.
        /// </summary>
        bool EnableOnlyUpdateSkypeTeamsPropertiesOnCreate { get; }

        /// <summary>
        /// Gets a value indicating whether WAM is enabled.
        /// </summary>
        bool IsWamEnabled { get; }

        /// <summary>
        /// Gets the Teams auth key log string.
        /// </summary>
        string TeamsAuthKeyLogString { get; }

        /// <summary>
        /// Gets a value indicating whether to enable Emblem support.
        /// </summary>
        bool EnableEmblemSupport { get; }

        /// <summary>
        /// Gets a value indicating whether to add a client cache header for the get templates call.
        /// </summary>
        bool AddClientCacheHeaderForGetTemplatesCall { get; }

        /// <summary>
        /// Gets a value indicating whether to enable MTMA.
        /// </summary>
        bool EnableMTMA { get; }

        /// <summary>
        /// Gets the meeting templates cache expiration delay.
        /// </summary>
        int MeetingTemplatesCacheExpirationDelay { get; }

        /// <summary>
        /// Gets a value indicating whether the user oid can be logged.
        /// </summary>
        bool CanLogUserOid { get; }

        /// <summary>
        /// Gets a value indicating whether to enable policy based speedy meeting.
        /// </summary>
        bool EnablePolicyBasedSpeedyMeeting { get; }

        /// <summary>
        /// Gets a value indicating whether to use the host domain list service for the accepted list.
        /// </summary>
        bool EnableHostDomainListServiceForAcceptedList { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the WebView2 set user agent API.
        /// </summary>
        bool EnableWebView2SetUserAgentAPI { get; }

        /// <summary>
        /// Gets a value indicating whether to retry the MSO Aria initialization.
        /// </summary>
        bool EnableRetryMSOAriaInitialization { get; }

        /// <summary>
        /// Gets the delay in milliseconds before retrying the MSO initialization.
        /// </summary>
        int RetryMSOInitializationDelayMs { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the new meeting upgrade no title fix.
        /// </summary>
        bool EnableNewMeetingUpgradeNoTitleFix { get; }

        /// <summary>
        /// Gets a value indicating whether to enable asynchronous new meeting.
        /// </summary>
        bool EnableNewMeetingAsync { get; }

        /// <summary>
        /// Gets the Teams user cloud.
        /// </summary>
        string TeamsUserCloud { get; }

        /// <summary>
        /// Gets a value indicating whether to enable multi cloud support.
        /// </summary>
        bool EnableMultiCloudSupport { get; }

        /// <summary>
        /// Gets the TMA disable check time delay in milliseconds.
        /// </summary>
        int TMADisableCheckTimeDelayInMs { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the TMA disable event log check.
        /// </summary>
        bool EnableTMADisableEventLogCheck { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the fix for the EMO flag not being honored.
        /// </summary>
        bool EnableFixForEMOFlagNotHonored { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the delegate meeting retry erasing ICalUid fix.
        /// </summary>
        bool EnableDelegateMeetingRetryErasingICalUidFix { get; }

        /// <summary>
        /// Gets a value indicating whether to enable time tracking for operations.
        /// </summary>
        bool EnableTimeTrackingForOperation { get; }

        /// <summary>
        /// Gets a value indicating whether to enable OneAuth verbose logging.
        /// </summary>
        bool EnableOneAuthVerboseLogging { get; }

        /// <summary>
        /// Gets a value indicating whether to enable OneAuth PII logging.
        /// </summary>
        bool EnableOneAuthPiiLogging { get; }

        /// <summary>
        /// Gets a value indicating whether to set Skype Teams meeting properties when not available.
        /// </summary>
        bool EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether to add meeting templates error telemetry.
        /// </summary>
        bool AddMeetingTemplatesErrorTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to disable the EMO for delegate fix.
        /// </summary>
        bool DisableEMOForDelegateFix { get; }

        /// <summary>
        /// Gets a value indicating whether to log the deeplink protocol setup.
        /// </summary>
        bool LogDeeplinkProtocolSetup { get; }

        /// <summary>
        /// Gets a value indicating whether to discover accounts on startup.
        /// </summary>
        bool EnableDiscoverAccountsOnStartup { get; }

        /// <summary>
        /// Gets a value indicating whether to discover account on read account by id.
        /// </summary>
        bool EnableDiscoverAccountOnReadAccountById { get; }

        /// <summary>
        /// Gets a value indicating whether to enable local caching within the appointment item model.
        /// </summary>
        bool EnableLocalCachingWithinAppointmentItemModel { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the performant open event handler.
        /// </summary>
        bool EnablePerformantOpenEventHandler { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the cache meeting duplicate check.
        /// </summary>
        bool EnableCacheMeetingDupCheck { get; }

        /// <summary>
        /// Gets a value indicating whether to cache delegate meetings thread safely.
        /// </summary>
        bool EnableCacheDelegateMeetingThreadSafe { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the cached appointment item model.
        /// </summary>
        bool EnableCachedAppointmentItemModel { get; }

        /// <summary>
        /// Gets a value indicating whether to use the explorer model for creating appointments.
        /// </summary>
        bool EnableExplorerModelForCreateAppointment { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the explorer model.
        /// </summary>
        bool EnableExplorerModel { get; }

        /// <summary>
        /// Gets a value indicating whether to enable COM wrapper create validation.
        /// </summary>
        bool EnableComWrapperCreateValidation { get; }

        /// <summary>
        /// Gets a value indicating whether to enable get total memory telemetry.
        /// </summary>
        bool EnableGetTotalMemoryTelemetry { get; }

        /// <summary>
        /// Gets a value indicating whether to enable parsing of the get template HttpRequestException.
        /// </summary>
        bool EnableGetTemplateHttpRequestExceptionParsing { get; }

        /// <summary>
        /// Gets a value indicating whether to only call display when there is no registered inspector.
        /// </summary>
        bool EnableOnlyCallDisplayWhenNoRegisteredInspector { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the recipient model.
        /// </summary>
        bool EnableRecipientModel { get; }

        /// <summary>
        /// Gets a value indicating whether to skip sending invalid email.
        /// </summary>
        bool EnableNotSendingInvalidEmail { get; }

        /// <summary>
        /// Gets a value indicating whether to skip passing the ICalUid if null.
        /// </summary>
        bool EnableNotPassingICalUidIfNull { get; }

        /// <summary>
        /// Gets a value indicating whether to enable sensitivity label error detail.
        /// </summary>
        bool EnableSensitivityLabelErrorDetail { get; }

        /// <summary>
        /// Gets a value indicating whether to log the sensitivity label.
        /// </summary>
        bool EnableLogSensitivityLabel { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the application model.
        /// </summary>
        bool EnableApplicationModel { get; }

        /// <summary>
        /// Gets a value indicating whether to resize on navigation complete.
        /// </summary>
        bool EnableResizeOnNavigationComplete { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the inspector model.
        /// </summary>
        bool EnableInspectorModel { get; }

        /// <summary>
        /// Gets a value indicating whether to set Skype Teams properties on create only for channel meetings.
        /// </summary>
        bool EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting { get; }

        /// <summary>
        /// Gets a value indicating whether to log get string property COM exceptions as verbose.
        /// </summary>
        bool EnableGetStringPropertyComExceptionsAsVerbose { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the performant send event handler.
        /// </summary>
        bool EnablePerformantSendEventHandler { get; }

        /// <summary>
        /// Gets a value indicating whether to stop reading the event viewer when there are errors.
        /// </summary>
        bool EnableStopEventViewerReadWhenErrors { get; }

        /// <summary>
        /// Gets a value indicating whether to use the deep link service to check the Teams installation.
        /// </summary>
        bool EnableDeepLinkServiceToCheckTeamsInstallation { get; }

        /// <summary>
        /// Gets a value indicating whether to serialize the cache on write.
        /// </summary>
        bool EnableCacheSerializationOnWrite { get; }

        /// <summary>
        /// Gets a value indicating whether to enable native batched update for MAPI properties.
        /// </summary>
        bool EnableNativeBatchedUpdateForMAPIProperties { get; }

        /// <summary>
        /// Gets a value indicating whether to enable the AuthZ one request per user fix.
        /// </summary>
        bool EnableAuthZOneRequestPerUserFix { get; }

        /// <summary>
        /// Gets a value indicating whether to capture TS auth token details.
        /// </summary>
        bool ShouldCaptureTSAuthTokenDetails { get; }

        /// <summary>
        /// Gets a value indicating whether to disable meeting creation from the meeting model constructor.
        /// </summary>
        bool DisableMeetingCreationFromMeetingModelConstructor { get; }
    }
}
