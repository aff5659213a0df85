namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using System;

    /// <summary>
    /// The add-in settings of one user in the Teams settings files. A value the file leaves out
    /// stays null, and the setting then keeps its value from the other containers.
    /// </summary>
    internal class OutlookAddinSettings
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "environment")]
        public string environment { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "ring")]
        public string ring { get; set; }

        public PolicySettings PolicySettings { get; set; }

        public bool? EnableMeetingAddin { get; set; }

        public bool? EnablePstn { get; set; }

        public bool? EnableSso { get; set; }

        public bool? EnableMeetingAddinPrefetch { get; set; }

        public bool? EnableDelegateMeetingPrefetch { get; set; }

        public int? MeetingAddinCacheExpiryInDays { get; set; }

        public int? MeetingAddinDelegateCacheExpiryInDays { get; set; }

        public int? MeetingAddinCacheInitTimerInSeconds { get; set; }

        public DateTime? MeetingAddinCacheMinimumCreatedTime { get; set; }

        public bool? EnableSkipSchedulerForMeetingOccurrenceUpdate { get; set; }

        public bool? EnableTeamsAndOrganizerAccountTenantComparison { get; set; }

        public bool? EnableTelemetryUsingMsoAriaTelemetry { get; set; }

        public bool? EnableCustomAddinVersionInTelemetry { get; set; }

        public bool? EnableConcurrentTaskManagerTelemetry { get; set; }

        public bool? EnableMeetingModelRefreshAfterMeetingOptionsClose { get; set; }

        public bool? EnableCustomConnectionLimit { get; set; }

        public int? CustomConnectionLimit { get; set; }

        public UserResolverType? OwnerResolutionModes { get; set; }

        public bool? CheckCalendarPermissionsForScheduling { get; set; }

        public bool? CheckCalendarPermissionsForMeetNow { get; set; }

        public bool? EnableAsyncMeetingCancel { get; set; }

        public bool? EnableAsyncMeetingUpdate { get; set; }

        public bool? ReportAccurateLoadTime { get; set; }

        public int? AccurateLoadTimeReporterTimerInterval { get; set; }

        public int? MaxOutlookEventsToRead { get; set; }

        public bool? EnableJoinFromAddin { get; set; }

        public bool? EnsureJoinUrlEncoded { get; set; }

        public bool? EnableOnBehalfOfScheduling { get; set; }

        public bool? CheckDelegatePermissionsForScheduling { get; set; }

        public bool? ReleaseComObjects { get; set; }

        public bool? BypassBrowserForJoin { get; set; }

        public bool? BlockSchedulingTeamsMeetingOnSfbMeeting { get; set; }

        public bool? RenewExpiredCachedMeetings { get; set; }

        public int? CacheRenewalStartTimeBeforeExpiry { get; set; }

        public int? DelegateCacheRenewInHoursBeforeExpiry { get; set; }

        public DateTime? DelegateMeetingCacheMinCreateTime { get; set; }

        public bool? EnableTeamsMeetingForSipDevice { get; set; }

        public bool? EnableTeamsMeetingForVtcConfRoomDevices { get; set; }

        public bool? EnableEmailAddressThroughPropertyAccessor { get; set; }

        public bool? EnableBlockingSendMeetingOperation { get; set; }

        public bool? EnableBlockingBasedOnSchedulerServiceException { get; set; }

        public bool? EnableBlockingBasedOnHttpRequestException { get; set; }

        public bool? EnableBlockingBasedOnOAuthException { get; set; }

        public bool? EnableBlockingBasedOnServerError { get; set; }

        public bool? EnableBlockingBasedOnSslError { get; set; }

        public bool? EnableBlockingBasedOnGenericError { get; set; }

        public bool? EnableBlockingBasedOnWebException { get; set; }

        public bool? EnableBlockingBasedOnNetworkError { get; set; }

        public bool? EnableAdmissionTypeInMeetingRequest { get; set; }

        public bool? EnableTeamsAccountComparison { get; set; }

        public bool? EnableGetUserIdFromSettingsFile { get; set; }

        public bool? ShowWarningOnTeamsAccountComparisionFail { get; set; }

        public string Adal2Authority { get; set; }

        public string Adal2ClientID { get; set; }

        public string Adal2RedirectUri { get; set; }

        public bool? EnablePatchForBroadcast { get; set; }

        public string DefaultThreadRoleBroadcast { get; set; }

        public bool? EnableUpdateMeetingPatchAPI { get; set; }

        public bool? EnableSelectionChangeBackgroundInvalidate { get; set; }

        public bool? EnableStampingPstnProperties2 { get; set; }

        public string SchedulerServiceUrl { get; set; }

        public string AudienceUrl { get; set; }

        public string MiddleTierServiceUrl { get; set; }

        public string GetTotalMemberCountsPath { get; set; }

        public bool? EnableUsingEndpointFromAuthService { get; set; }

        public string FileCacheDirectory { get; set; }

        public string ConfigCacheName { get; set; }

        public int? EndpointOverrideExpirationDelay { get; set; }

        public string MiddleTierAudienceUrl { get; set; }

        public bool? EnableTLS2ByDefault { get; set; }

        public bool? EnableStampingJoinUrlInMso { get; set; }

        public bool? EnableJoinLauncherParameters { get; set; }

        public string AriaToken { get; set; }

        public string AriaCollectorUrl { get; set; }

        public bool? MeetingUrlMismatch { get; set; }

        public bool? EnableDeserializationIssueFix { get; set; }

        public bool? EnableOfficeDataControls { get; set; }

        public DataControlDiagnosticLevel? DefaultDiagnosticLevel { get; set; }

        public bool? EnableAnonJoinBypass { get; set; }

        public bool? EnableGetJoinUrlFromMeetingItemForMSO { get; set; }

        public bool? EnableSchedulingServiceErrorCodes { get; set; }

        public bool? EnableHttpRequestExceptionParsing { get; set; }

        public bool? EnableGetTemplateHttpRequestExceptionParsing { get; set; }

        public bool? EnableAuthContextInvalidateOnSignOut { get; set; }

        public bool? EnableMSOSafelinkJoinUrlForMeetingItem { get; set; }

        public bool? EnableSendMOOnlyIfValueIsDifferent { get; set; }

        public string OutlookSafelinkMinVersion { get; set; }

        public bool? EnableParticipantsInInviteeList { get; set; }

        public bool? EnableDelegateFixForRESTBasedSharedCalendar { get; set; }

        public bool? EnableNavigateMOToBrowser { get; set; }

        public bool? EnableSanitizeJoinUrl { get; set; }

        public string[] UnsupportedJoinUrlDomainList { get; set; }

        public bool? EnableUsePostOnMeetingTypeChange { get; set; }

        public bool? EnableSensitivityLabelOnMeetingRequest { get; set; }

        public string SensitivityLabelFooter { get; set; }

        public bool? EnableCacheInvalidateOnSignOut { get; set; }

        public bool? EnableBlockingUpdateMeetingOnMeetingUrlMismatch { get; set; }

        public bool? EnableWAMRequestAuthenticator { get; set; }

        public string WebAccountProviderId { get; set; }

        public string WAMAuthority { get; set; }

        public int? MinWAMOSBuildNumber { get; set; }

        public bool? EnableAuthenticatorPerRequest { get; set; }

        public bool? EnableWAMSyncAuthValidation { get; set; }

        public bool? EnableOAuthOutlookRestartMessage { get; set; }

        public bool? EnableNewOAuthErrorMessage { get; set; }

        public bool? EnableLogTeamsRegistryHive { get; set; }

        public bool? DisableAriaTelemetry { get; set; }

        public bool? EnableJsonContractResolver { get; set; }

        public bool? EnableEmbeddedMeetingOptions { get; set; }

        public bool? EnableDoNotPrintMapiProperty { get; set; }

        public bool? EnableInspectorReleaseFix { get; set; }

        public bool? DisableDelegationCheckOnFOthersAppt { get; set; }

        public bool? BlockTeamsMeetingOnOccurence { get; set; }

        public bool? EnableAuthForEmbeddedMeetingOptions { get; set; }

        public bool? EnableClientSideInviteeList { get; set; }

        public bool? EnableThirdPartyProviderValidation { get; set; }

        public string MeetingOptionsDomainOverride { get; set; }

        public string MeetingOptionsDebugQsps { get; set; }

        public string MiddleTierAltAudienceUrl { get; set; }

        public string AuthZBaseUrl { get; set; }

        public string AuthZPath { get; set; }

        public bool? EnableTSAuthCookieForMeetingOptions { get; set; }

        public string MinStableTeamsAddinEMOVersion { get; set; }

        public bool? EnableEveryMeetingOnline { get; set; }

        public bool? EnableEMOCheckOnAppointmentItem { get; set; }

        public string OutlookSettingDataRegSubKey { get; set; }

        public string OutlookSettingEMORegKey { get; set; }

        public bool? EnableAccountComparisonById { get; set; }

        public bool? DisableEMOOnAccountComparisonFailure { get; set; }

        public string EmbeddedMeetingOptionsSkin { get; set; }

        public string EmbeddedMeetingOptionsAgent { get; set; }

        public bool? EnableResubscribeAppointmentSendEventsForUpgradeMeeting { get; set; }

        public bool? EnableUseCurrentBuildRegistryKey { get; set; }

        public bool? EnableEMOForDelegates { get; set; }

        public bool? EnableRemoveEMOForSentItems { get; set; }

        public bool? EnableAppointmentToMeetingConversion { get; set; }

        public bool? EnableRemoveTeamsMeetingOnClearedBlob { get; set; }

        public bool? EnableEmbeddedMeetingOptionsUserAgent { get; set; }

        public bool? EnableSendingCreateForOccurrenceOfNonTeamsSeries { get; set; }

        public bool? EnableClearAppointmentPropertiesOnDiscardedDraft { get; set; }

        public bool? EnableRemoveTeamsMeetingOnClearedBlobForSentItems { get; set; }

        public bool? EnableRemovingTeamsMeetingOnCancelInvitation { get; set; }

        public bool? DisableEMOOnDontHostOnlineClick { get; set; }

        public bool? EnableBlockingWebBrowserShortcuts { get; set; }

        public bool? EnableGetFullApplicationDirectoryPath { get; set; }

        public bool? EnableStoringTeamsMeetingUrlOnOutlook { get; set; }

        public bool? EnableRemovingTeamsMeetingUrlFromOutlook { get; set; }

        public bool? EnableSupportForO365GroupCalendar { get; set; }

        public bool? EnableSpeedyMeetings { get; set; }

        public string OutlookShortenEventsRegKey { get; set; }

        public string OutlookCalendarOptionRegPath { get; set; }

        public string OutlookPoliciesCalendarOptionRegPath { get; set; }

        public string EndEarlyLongRegKey { get; set; }

        public string EndEarlyShortRegKey { get; set; }

        public int? DefaultLongMeetingAdjustmentMinutes { get; set; }

        public int? DefaultShortMeetingAdjustmentMinutes { get; set; }

        public string SpecificMeetingOptionsVersion { get; set; }

        public bool? EnableConversationIdTelemetryForRemoveMeetingBlob { get; set; }

        public string OutlookEMOMinVersion { get; set; }

        public bool? EnableEMOMinOutlookVersionComparison { get; set; }

        public bool? EnableCacheMeetingDupCheck { get; set; }

        public bool? EnableCacheDelegateMeetingThreadSafe { get; set; }

        public bool? EnableMeetNowPrefetch { get; set; }

        public bool? EnableMeetingOptionsRingFromTeams { get; set; }

        public bool? EnableUpgradePlainMeeting { get; set; }

        public bool? EnableUpgradeSplitMeeting { get; set; }

        public bool? EMOCheckIfAppointemntIsForAttendee { get; set; }

        public bool? EnableWebview2MeetingOptions { get; set; }

        public bool? EnableRefactoringMeetingOptions { get; set; }

        public bool? EnableInviteMaxCount { get; set; }

        public int? MaxInviteeCount { get; set; }

        public bool? EnableEscapingUrlDuringValidation { get; set; }

        public bool? EnableRestCalendarTelemetry { get; set; }

        public bool? EnableAddDefaultProxyConfigOnAuthProxyFailure { get; set; }

        public bool? EnableRemoveTeamsMeetingButton { get; set; }

        public bool? EnableCheckForMoreThanADayEvent { get; set; }

        public bool? EnableCreationOriginTelemetry { get; set; }

        public bool? EnableEMOFREOnCreate { get; set; }

        public bool? EnableSensitivityLabelErrorDetail { get; set; }

        public bool? EnableLogSensitivityLabel { get; set; }

        public bool? EnableEMOFREOnRemove { get; set; }

        public bool? EnableSendExternalUsersToMO { get; set; }

        public bool? EnableSchedulerServiceHttpClientDisposedFix { get; set; }

        public bool? EnableUseBodyFormatToDetermineBlobFormat { get; set; }

        public bool? EnableRemoveTeamsMeetingOutsideOfSettings { get; set; }

        public bool? EnableOneAuthRequestAuthenticator { get; set; }

        public bool? EnableFallbackOneAuthRequestAuthenticator { get; set; }

        public bool? EnableOneAuthSyncValidation { get; set; }

        public string OneAuthAccountIdKey { get; set; }

        public string NativeWamKey { get; set; }

        public bool? EnablePatchForMeetingDelete { get; set; }

        public bool? EnableUseSafeDesktopConfigContainer { get; set; }

        public int? UpdateMeetingRetryCounts { get; set; }

        public bool? EnableTenantComparison { get; set; }

        public string AadInstance { get; set; }

        public int? TenantIdMapExpirationDelay { get; set; }

        public int? SchedulerServiceRequestTimeout { get; set; }

        public bool? EnableValidateAuthDuringMeetingCreate { get; set; }

        public int? SchedulingServicePatchDelay { get; set; }

        public bool? DefaultRecipientAddressToSmtpAddress { get; set; }

        public bool? EnableVariantSizeFix { get; set; }

        public bool? EnableMeetingTemplates { get; set; }

        public string ArtifactsAudienceId { get; set; }

        public string ArtifactsBaseUrl { get; set; }

        public string MeetingTemplatesDescriptionPath { get; set; }

        public string MeetingTemplatesUpdateOptionsPath { get; set; }

        public bool? IncludeTenantTemplates { get; set; }

        public bool? EnableArtifactsEndpointFromAuthService { get; set; }

        public bool? EnableDataBoundarySupport { get; set; }

        public int? TeamsDataBoundaryRequestRetryDelay { get; set; }

        public string AriaCollectorUrlConfig { get; set; }

        public bool? EnableDataBoundaryRequestRetry { get; set; }

        public bool? DisableEmoWhenTPMPComAddinPresent { get; set; }

        public string[] KnownTPMPComAddList { get; set; }

        public bool? EnableLicenseCheckForTeamsPremium { get; set; }

        public bool? EnableTLS2ByDefaultGlobal { get; set; }

        public bool? EnableEduTemplates { get; set; }

        public bool? ByPassEnableEduTemplates { get; set; }

        public string[] ValidEduCategoryList { get; set; }

        public bool? EnableProtectedMeeting { get; set; }

        public bool? EnableWebinar { get; set; }

        public bool? EnableTownHall { get; set; }

        public bool? EnableVirtualAppointment { get; set; }

        public bool? EnableB2CTemplatesInInspectorRibbon { get; set; }

        public string[] FilteredTemplateIdList { get; set; }

        public bool? EnableOnlyUpdateSkypeTeamsPropertiesOnCreate { get; set; }

        public bool? EnableEmblemSupport { get; set; }

        public bool? AddClientCacheHeaderForGetTemplatesCall { get; set; }

        public bool? EnableMTMA { get; set; }

        public string T2ClientSignInURL { get; set; }

        public int? MeetingTemplatesCacheExpirationDelay { get; set; }

        public string MeetingTemplatesCacheName { get; set; }

        public bool? EnableMeetingTemplatesCaching { get; set; }

        public bool? EnableAllowPrivateMeetingSchedulingPolicy { get; set; }

        public bool? EnableActiveTeamsFlavorChangedEvent { get; set; }

        public string DeepLinkUrlProtocolVersion { get; set; }

        public bool? EnableRegisteringDeepLinkUrlProtocolVersion { get; set; }

        public bool? CanLogUserOid { get; set; }

        public bool? EnablePolicyBasedSpeedyMeeting { get; set; }

        public bool? EnableMeetingOptionsDropdownForDelegateMeetings { get; set; }

        public bool? EnableWebView2SetUserAgentAPI { get; set; }

        public bool? EnableRetryMSOAriaInitialization { get; set; }

        public int? RetryMSOInitializationDelayMs { get; set; }

        public bool? EnableMultiCloudSupport { get; set; }

        public int? TMADisableCheckTimeDelayInMs { get; set; }

        public bool? EnableTMADisableEventLogCheck { get; set; }

        public bool? EnableFixForEMOFlagNotHonored { get; set; }

        public bool? EnableDelegateMeetingRetryErasingICalUidFix { get; set; }

        public bool? EnableTimeTrackingForOperation { get; set; }

        public bool? EnableOneAuthVerboseLogging { get; set; }

        public bool? EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable { get; set; }

        public bool? AddMeetingTemplatesErrorTelemetry { get; set; }

        public bool? EnableOneAuthPiiLogging { get; set; }

        public bool? LogDeeplinkProtocolSetup { get; set; }

        public bool? DisableEMOForDelegateFix { get; set; }

        public bool? EnableDiscoverAccountsOnStartup { get; set; }

        public bool? EnableDiscoverAccountOnReadAccountById { get; set; }

        public bool? EnableNewMeetingAsync { get; set; }

        public bool? EnableLocalCachingWithinAppointmentItemModel { get; set; }

        public bool? EnablePerformantOpenEventHandler { get; set; }

        public bool? EnableCachedAppointmentItemModel { get; set; }

        public bool? EnableExplorerModelForCreateAppointment { get; set; }

        public bool? EnableExplorerModel { get; set; }

        public bool? EnableComWrapperCreateValidation { get; set; }

        public bool? EnableGetTotalMemoryTelemetry { get; set; }

        public bool? EnableOnlyCallDisplayWhenNoRegisteredInspector { get; set; }

        public bool? EnableRecipientModel { get; set; }

        public bool? EnableNotSendingInvalidEmail { get; set; }

        public bool? EnableNotPassingICalUidIfNull { get; set; }

        public bool? EnableApplicationModel { get; set; }

        public bool? EnableResizeOnNavigationComplete { get; set; }

        public bool? EnableInspectorModel { get; set; }

        public bool? EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting { get; set; }

        public bool? EnableGetStringPropertyComExceptionsAsVerbose { get; set; }

        public bool? EnablePerformantSendEventHandler { get; set; }

        public bool? EnableStopEventViewerReadWhenErrors { get; set; }

        public bool? EnableDeepLinkServiceToCheckTeamsInstallation { get; set; }

        public bool? EnableCacheSerializationOnWrite { get; set; }

        public bool? EnableNativeBatchedUpdateForMAPIProperties { get; set; }

        public bool? EnableAuthZOneRequestPerUserFix { get; set; }

        public bool? ShouldCaptureTSAuthTokenDetails { get; set; }

        public bool? DisableMeetingCreationFromMeetingModelConstructor { get; set; }

        public override string ToString() => Newtonsoft.Json.JsonConvert.SerializeObject(this);
    }
}
