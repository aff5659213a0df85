using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Meetings.Teams.Discovery;
using OfficeSuite.Calendar.Meetings.Teams.Utils;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// The app settings: the registry, the default values and the Teams settings files of the
    /// discovered client. Values that are no setting are read from the Teams registry hive under
    /// their own names. Gives the settings of each user, made once per oid.
    /// </summary>
    internal sealed class AppSettings : SettingsBase, IAppSettings, IAppSettingsFactory
    {
        private readonly ILogger logger;
        private readonly ISettingsContainerFactory settingsContainerFactory;
        private readonly IRegistryEditorService registryEditorService;

        public AppSettings(ILogger logger, ITeamsState teamsState, ISettingsContainerFactory settingsContainerFactory, IRegistryEditorService registryEditorService)
            : base(logger, teamsState)
        {
            this.logger = logger;
            this.settingsContainerFactory = settingsContainerFactory;
            this.registryEditorService = registryEditorService;
        }

        public Task Initialize() => Initialize(settingsContainerFactory, EnableUseSafeDesktopConfigContainer);

        public IAppSettings CreateOrGetSettingsInstanceForUser(string oid)
        {
            lock (userSettingsDictionary)
            {
                if (!userSettingsDictionary.TryGetValue(oid, out var settings))
                {
                    settings = new UserAppSettings(oid, SettingsContainers, logger, teamsState);
                    userSettingsDictionary[oid] = settings;
                }

                return settings;
            }
        }

        /// <summary>
        /// The cache folders are those of the signed-in Teams user.
        /// </summary>
        private IAppSettings TeamsUserSettings => CreateOrGetSettingsInstanceForUser(TeamsUserOID);

        private T ReadTeamsRegistryValue<T>(string name) => registryEditorService.TryReadHKCURegistryValue<T>(RegistryContainer.TeamsHive, name);

        public bool IsTeamsProviderAllowed => true;
        public bool AllowOutlookAddin => Lookup<bool>(Setting.AllowOutlookAddin);

        public bool AllowPrivateMeetingScheduling => Lookup<bool>(Setting.AllowPrivateMeetingScheduling);
        
        public TeamsUpgradeMode UpgradePolicyMode => Lookup<TeamsUpgradeMode>(Setting.UpgradePolicyMode);

        public PreferredMeetingProviderForIslandsMode MeetingProviderForIslandsMode => Lookup<PreferredMeetingProviderForIslandsMode>(Setting.MeetingProviderForIslandsMode);

        public bool EnableLogging => Lookup<bool>(Setting.EnableLogging);

        public LogLevel LoggingLevel => Lookup<LogLevel>(Setting.LoggingLevel);

        public bool EnableMeetingAddin => Lookup<bool>(Setting.EnableMeetingAddin);

        public bool EnablePstn => Lookup<bool>(Setting.EnablePstn);

        public string SchedulerServiceUrl => Lookup<string>(Setting.SchedulerServiceUrl);

        public string AudienceUrl => Lookup<string>(Setting.AudienceUrl);

        public string ArtifactsAudienceId => Lookup<string>(Setting.ArtifactsAudienceId);

        public string ArtifactsBaseUrl => Lookup<string>(Setting.ArtifactsBaseUrl);

        public string MeetingTemplatesDescriptionPath => Lookup<string>(Setting.MeetingTemplatesDescriptionPath);

        public string MeetingTemplatesUpdateOptionsPath => Lookup<string>(Setting.MeetingTemplatesUpdateOptionsPath);

        public bool EnableMeetingTemplates => Lookup<bool>(Setting.EnableMeetingTemplates);

        public bool IncludeTenantTemplates => Lookup<bool>(Setting.IncludeTenantTemplates);

        public bool EnableProtectedMeeting => Lookup<bool>(Setting.EnableProtectedMeeting);

        public bool EnableWebinar => Lookup<bool>(Setting.EnableWebinar);

        public bool EnableTownHall => Lookup<bool>(Setting.EnableTownHall);

        public bool EnableVirtualAppointment => Lookup<bool>(Setting.EnableVirtualAppointment);

        public bool EnableB2CTemplatesInInspector => Lookup<bool>(Setting.EnableB2CTemplatesInInspector);

        public bool EnableEduTemplates => Lookup<bool>(Setting.EnableEduTemplates);
        public string[] ValidEduCategoryList => Lookup<string[]>(Setting.ValidEduCategoryList);

        public string[] FilteredTemplateIdList => Lookup<string[]>(Setting.FilteredTemplateIdList);

        public bool ByPassEnableEduTemplates => Lookup<bool>(Setting.ByPassEnableEduTemplates);

        public string MiddleTierServiceUrl => Lookup<string>(Setting.MiddleTierServiceUrl);

        public string GetTotalMemberCountsPath => Lookup<string>(Setting.GetTotalMemberCountsPath);

        public bool EnableResubscribeAppointmentSendEventsForUpgradeMeeting => Lookup<bool>(Setting.EnableResubscribeAppointmentSendEventsForUpgradeMeeting);

        public string MiddleTierAudienceUrl => Lookup<string>(Setting.MiddleTierAudienceUrl);

        public bool EnableUsingEndpointFromAuthService => Lookup<bool>(Setting.EnableUsingEndpointFromAuthService);

        public bool EnableArtifactsEndpointFromAuthService => Lookup<bool>(Setting.EnableArtifactsEndpointFromAuthService);

        public string FileCacheDirectory => TeamsUserSettings.FileCacheDirectory;

        public string DelegateMeetingCacheBaseLocation => TeamsUserSettings.DelegateMeetingCacheBaseLocation;

        public string MeetNowCacheDirectory => TeamsUserSettings.MeetNowCacheDirectory;

        public string MeetingAddinRootCacheDirectory => TeamsUserSettings.MeetingAddinRootCacheDirectory;

        public string ConfigCacheName => Lookup<string>(Setting.ConfigCacheName);
        public string MeetingTemplatesCacheName => Lookup<string>(Setting.MeetingTemplatesCacheName);

        public int MeetingTemplatesCacheExpirationDelay => Lookup<int>(Setting.MeetingTemplatesCacheExpirationDelay);

        public bool EnableMeetingTemplatesCaching => Lookup<bool>(Setting.EnableMeetingTemplatesCaching);

        public int EndpointOverrideExpirationDelay => Lookup<int>(Setting.EndpointOverrideExpirationDelay);

        public int TenantIdMapExpirationDelay => Lookup<int>(Setting.TenantIdMapExpirationDelay);

        public string AriaToken => Lookup<string>(Setting.AriaToken);
        public bool EnableDataBoundarySupport => Lookup<bool>(Setting.EnableDataBoundarySupport);

        public int SfBLoadBehavior => ReadTeamsRegistryValue<int>(nameof(SfBLoadBehavior));

        public bool EnableDataBoundaryRequestRetry => Lookup<bool>(Setting.EnableDataBoundaryRequestRetry);

        public string AriaCollectorUrl => Lookup<string>(Setting.AriaCollectorUrl);

        public string TeamsVersion => Lookup<string>(Setting.TeamsVersion);

        public string TeamsEnvironment => Lookup<string>(Setting.TeamsEnvironment);

        public string TeamsRing => Lookup<string>(Setting.TeamsRing);

        public int Language
        {
            get => Lookup<int>(Setting.Language);
            set => Store(Setting.Language, value);
        }

        public bool EnableSso => Lookup<bool>(Setting.EnableSso);

        public bool EnableMeetingAddinPrefetch => Lookup<bool>(Setting.EnableMeetingAddinPrefetch);

        public bool EnableDelegateMeetingPrefetch => Lookup<bool>(Setting.EnableDelegateMeetingPrefetch);
        public bool IsAllowedToPrefetchDelegateMeeting => EnableDelegateMeetingPrefetch && EnableOnBehalfOfScheduling;

        public int MeetingAddinCacheExpiryInDays => Lookup<int>(Setting.MeetingAddinCacheExpiryInDays);

        public int MeetingAddinDelegateCacheExpiryInDays => Lookup<int>(Setting.MeetingAddinDelegateCacheExpiryInDays);

        public int MeetingAddinMeetNowCacheExpiryInDays => Lookup<int>(Setting.MeetingAddinMeetNowCacheExpiryInDays);

        public int MeetingAddinCacheInitTimerInSeconds => Lookup<int>(Setting.MeetingAddinCacheInitTimerInSeconds);
        public DateTime MeetingAddinCacheMinimumCreatedTime => Lookup<DateTime>(Setting.MeetingAddinCacheMinimumCreatedTime);
        public bool EnableSkipSchedulerForMeetingOccurrenceUpdate => Lookup<bool>(Setting.EnableSkipSchedulerForMeetingOccurrenceUpdate);

        public int UpdateMeetingRetryCounts => Lookup<int>(Setting.UpdateMeetingRetryCounts);

        public bool EnableTeamsAndOrganizerAccountTenantComparison => Lookup<bool>(Setting.EnableTeamsAndOrganizerAccountTenantComparison);

        public bool EnableTelemetryUsingMsoAriaTelemetry => Lookup<bool>(Setting.EnableTelemetryUsingMsoAriaTelemetry);

        public bool EnableCustomAddinVersionInTelemetry => Lookup<bool>(Setting.EnableCustomAddinVersionInTelemetry);

        public bool EnableConcurrentTaskManagerTelemetry => Lookup<bool>(Setting.EnableConcurrentTaskManagerTelemetry);

        public bool EnableMeetingModelRefreshAfterMeetingOptionsClose => Lookup<bool>(Setting.EnableMeetingModelRefreshAfterMeetingOptionsClose);

        public bool IsUserLoggedInToTeams => Lookup<bool>(Setting.IsUserLoggedInToTeams);

        public string TeamsDeviceId => Lookup<string>(Setting.TeamsDeviceId);

        public string TeamsUserOID => Lookup<string>(Setting.TeamsUserOID);

        public string TeamsMachineId => Lookup<string>(Setting.TeamsMachineId);

        public string TeatordaNoSessionId => Lookup<string>(Setting.TeatordaNoSessionId);

        public bool EnableSupportForO365GroupCalendar => Lookup<bool>(Setting.EnableSupportForO365GroupCalendar);

        public bool EnableCustomConnectionLimit => Lookup<bool>(Setting.EnableCustomConnectionLimit);
        public int CustomConnectionLimit => Lookup<int>(Setting.CustomConnectionLimit);

        public UserResolverType OwnerResolutionModes => Lookup<UserResolverType>(Setting.OwnerResolutionModes);

        public bool CheckCalendarPermissionsForScheduling => Lookup<bool>(Setting.CheckCalendarPermissionsForScheduling);

        public bool CheckCalendarPermissionsForMeetNow => Lookup<bool>(Setting.CheckCalendarPermissionsForMeetNow);
        public bool EnableAsyncMeetingCancel => Lookup<bool>(Setting.EnableAsyncMeetingCancel);
        public bool EnableAsyncMeetingUpdate => Lookup<bool>(Setting.EnableAsyncMeetingUpdate);
        public bool ReportAccurateLoadTime => Lookup<bool>(Setting.ReportAccurateLoadTime);
        public int AccurateLoadTimeReporterTimerInterval => Lookup<int>(Setting.AccurateLoadTimeReporterTimerInterval);

        public int MaxOutlookEventsToRead => Lookup<int>(Setting.MaxOutlookEventsToRead);

        public string TeamsUserUpn => Lookup<string>(Setting.TeamsUserUpn);

        public string HomeUserUpn => Lookup<string>(Setting.TeamsUserUpn);

        public bool EnableJoinFromAddin => Lookup<bool>(Setting.EnableJoinFromAddin);

        public bool EnsureJoinUrlEncoded => Lookup<bool>(Setting.EnsureJoinUrlEncoded);

        public bool EnableOnBehalfOfScheduling => Lookup<bool>(Setting.EnableOnBehalfOfScheduling);

        public bool CheckDelegatePermissionsForScheduling => Lookup<bool>(Setting.CheckDelegatePermissionsForScheduling);

        public bool ReleaseComObjects => Lookup<bool>(Setting.ReleaseComObjects);

        public bool BypassBrowserForJoin => Lookup<bool>(Setting.BypassBrowserForJoin);

        public bool BlockSchedulingTeamsMeetingOnSfbMeeting => Lookup<bool>(Setting.BlockSchedulingTeamsMeetingOnSfbMeeting);

        public bool RenewExpiredCachedMeetings => Lookup<bool>(Setting.RenewExpiredCachedMeetings);
        public int CacheRenewalStartTimeBeforeExpiry => Lookup<int>(Setting.CacheRenewalStartTimeBeforeExpiry);

        public int DelegateCacheRenewInHoursBeforeExpiry => Lookup<int>(Setting.DelegateCacheRenewInHoursBeforeExpiry);

        public DateTime DelegateMeetingCacheMinCreateTime => Lookup<DateTime>(Setting.DelegateMeetingCacheMinCreateTime);

        public bool EnableTeamsMeetingForSipDevices => Lookup<bool>(Setting.EnableTeamsMeetingForSipDevices);

        public bool EnableTeamsMeetingForVtcConfRoomDevices => Lookup<bool>(Setting.EnableTeamsMeetingForVtcConfRoomDevices);

        public bool EnableEmailAddressThroughPropertyAccessor => Lookup<bool>(Setting.EnableEmailAddressThroughPropertyAccessor);

        public bool EnableBlockingSendMeetingOperation => Lookup<bool>(Setting.EnableBlockingSendMeetingOperation);

        public bool EnableBlockingBasedOnSchedulerServiceException => Lookup<bool>(Setting.EnableBlockingBasedOnSchedulerServiceException);

        public bool EnableBlockingBasedOnHttpRequestException => Lookup<bool>(Setting.EnableBlockingBasedOnHttpRequestException);

        public bool EnableBlockingBasedOnOAuthException => Lookup<bool>(Setting.EnableBlockingBasedOnOAuthException);

        public bool EnableBlockingBasedOnServerError => Lookup<bool>(Setting.EnableBlockingBasedOnServerError);

        public bool EnableBlockingBasedOnSslError => Lookup<bool>(Setting.EnableBlockingBasedOnSslError);

        public bool EnableBlockingBasedOnGenericError => Lookup<bool>(Setting.EnableBlockingBasedOnGenericError);

        public bool EnableBlockingBasedOnWebException => Lookup<bool>(Setting.EnableBlockingBasedOnWebException);

        public bool EnableBlockingBasedOnNetworkError => Lookup<bool>(Setting.EnableBlockingBasedOnNetworkError);

        public bool EnableAdmissionTypeInMeetingRequest => Lookup<bool>(Setting.EnableAdmissionTypeInMeetingRequest);
        public bool EnableTeamsAccountComparison => !EnableMTMA && Lookup<bool>(Setting.EnableTeamsAccountComparison);

        public bool EnableGetUserIdFromSettingsFile => Lookup<bool>(Setting.EnableGetUserIdFromSettingsFile);

        public bool ShowWarningOnTeamsAccountComparisionFail => Lookup<bool>(Setting.ShowWarningOnTeamsAccountComparisionFail);

        public string Adal2Authority => Lookup<string>(Setting.Adal2Authority);

        public string Adal2ClientID => Lookup<string>(Setting.Adal2ClientID);

        public string Adal2RedirectUri => Lookup<string>(Setting.Adal2RedirectUri);

        public bool EnablePatchForBroadcast => Lookup<bool>(Setting.EnablePatchForBroadcast);

        public string DefaultThreadRoleBroadcast => Lookup<string>(Setting.DefaultThreadRoleBroadcast);

        public bool EnableUpdateMeetingPatchAPI => Lookup<bool>(Setting.EnableUpdateMeetingPatchAPI);

        public bool EnableSelectionChangeBackgroundInvalidate => Lookup<bool>(Setting.EnableSelectionChangeBackgroundInvalidate);

        public bool EnableStampingPstnProperties2 => Lookup<bool>(Setting.EnableStampingPstnProperties2);

        public bool EnableTLS2ByDefault => Lookup<bool>(Setting.EnableTLS2ByDefault);

        public bool EnableStampingJoinUrlInMso => Lookup<bool>(Setting.EnableStampingJoinUrlInMso);

        public bool EnableJoinLauncherParameters => Lookup<bool>(Setting.EnableJoinLauncherParameters);
        public bool EnableLobbyOptionsForAddin => (Lookup<bool>(Setting.EnableNavigateMOToBrowser) || Lookup<bool>(Setting.EnableEmbeddedMeetingOptions));

        public bool EnableDeserializationIssueFix => Lookup<bool>(Setting.EnableDeserializationIssueFix);

        public bool MeetingUrlMismatch => Lookup<bool>(Setting.MeetingUrlMismatch);

        public bool EnableOfficeDataControls => Lookup<bool>(Setting.EnableOfficeDataControls);

        public bool EnableAnonJoinBypass => Lookup<bool>(Setting.EnableAnonJoinBypass);

        public DataControlDiagnosticLevel DefaultDiagnosticLevel => Lookup<DataControlDiagnosticLevel>(Setting.DefaultDiagnosticLevel);

        public bool EnableGetJoinUrlFromMeetingItemForMSO => Lookup<bool>(Setting.EnableGetJoinUrlFromMeetingItemForMSO);

        public bool EnableSchedulingServiceErrorCodes => Lookup<bool>(Setting.EnableSchedulingServiceErrorCodes);

        public bool EnableAuthContextInvalidateOnSignOut => Lookup<bool>(Setting.EnableAuthContextInvalidateOnSignOut);

        public bool EnableMSOSafelinkJoinUrlForMeetingItem => Lookup<bool>(Setting.EnableMSOSafelinkJoinUrlForMeetingItem);

        public string OutlookSafelinkMinVersion => Lookup<string>(Setting.OutlookSafelinkMinVersion);

        public bool EnableParticipantsInInviteeList => Lookup<bool>(Setting.EnableParticipantsInInviteeList);

        public bool EnableDelegateFixForRESTBasedSharedCalendar => Lookup<bool>(Setting.EnableDelegateFixForRESTBasedSharedCalendar);

        public bool EnableNavigateMOToBrowser => Lookup<bool>(Setting.EnableNavigateMOToBrowser);

        public bool EnableSanitizeJoinUrl => Lookup<bool>(Setting.EnableSanitizeJoinUrl);

        public string[] HostDomainList => Lookup<string[]>(Setting.HostDomainList);

        public string[] UnsupportedJoinUrlDomainList => Lookup<string[]>(Setting.UnsupportedJoinUrlDomainList);

        public bool EnableUsePostOnMeetingTypeChange => Lookup<bool>(Setting.EnableUsePostOnMeetingTypeChange);

        public bool EnableSensitivityLabelOnMeetingRequest => Lookup<bool>(Setting.EnableSensitivityLabelOnMeetingRequest);

        public string SensitivityLabelFooter => Lookup<string>(Setting.SensitivityLabelFooter);

        public bool EnableCacheInvalidateOnSignOut => Lookup<bool>(Setting.EnableCacheInvalidateOnSignOut);

        public bool EnableBlockingUpdateMeetingOnMeetingUrlMismatch => Lookup<bool>(Setting.EnableBlockingUpdateMeetingOnMeetingUrlMismatch);

        public bool EnableMatchOnMeetupJoinInMeetingBlob => Lookup<bool>(Setting.EnableMatchOnMeetupJoinInMeetingBlob);
        public bool EnableWAMRequestAuthenticator => IsWAMSupportedByOS() && Lookup<bool>(Setting.EnableWAMRequestAuthenticator);

        public string WebAccountProviderId => Lookup<string>(Setting.WebAccountProviderId);

        public string WAMAuthority => Lookup<string>(Setting.WAMAuthority);

        public int MinWAMOSBuildNumber => Lookup<int>(Setting.MinWAMOSBuildNumber);

        public bool EnableAuthenticatorPerRequest => Lookup<bool>(Setting.EnableAuthenticatorPerRequest);

        public bool EnableWAMSyncAuthValidation => Lookup<bool>(Setting.EnableWAMSyncAuthValidation);
        public bool EnableOneAuthRequestAuthenticator => teamsState.TeamsFlavor == TeamsFlavor.Emblem || Lookup<bool>(Setting.EnableOneAuthRequestAuthenticator);
        public string OneAuthAccountIdKey => Lookup<string>(Setting.OneAuthAccountIdKey);

        public string OneAuthAccountId => ReadTeamsRegistryValue<string>(Lookup<string>(Setting.OneAuthAccountIdKey));

        public string NativeWamKey => Lookup<string>(Setting.NativeWamKey);

        public string NativeWam => ReadTeamsRegistryValue<string>(Lookup<string>(Setting.NativeWamKey));

        public bool EnableFallbackOneAuthRequestAuthenticator => Lookup<bool>(Setting.EnableFallbackOneAuthRequestAuthenticator);

        public bool EnableOneAuthSyncValidation => Lookup<bool>(Setting.EnableOneAuthSyncValidation);

        public bool EnableOAuthOutlookRestartMessage => Lookup<bool>(Setting.EnableOAuthOutlookRestartMessage);

        public bool EnableNewOAuthErrorMessage => Lookup<bool>(Setting.EnableNewOAuthErrorMessage);

        public bool EnableLogTeamsRegistryHive => Lookup<bool>(Setting.EnableLogTeamsRegistryHive);
        public bool DisableAriaTelemetry => Lookup<bool>(Setting.DisableAriaTelemetry);

        public bool EnableJsonContractResolver => Lookup<bool>(Setting.EnableJsonContractResolver);

        public bool EnableEmbeddedMeetingOptions => Lookup<bool>(Setting.EnableEmbeddedMeetingOptions);

        public bool EnableDoNotPrintMapiProperty => Lookup<bool>(Setting.EnableDoNotPrintMapiProperty);

        public bool EnableInspectorReleaseFix => Lookup<bool>(Setting.EnableInspectorReleaseFix);

        public bool DisableDelegationCheckOnFOthersAppt => Lookup<bool>(Setting.DisableDelegationCheckOnFOthersAppt);

        public bool BlockTeamsMeetingOnOccurence => Lookup<bool>(Setting.BlockTeamsMeetingOnOccurence);

        public bool EnableAuthForEmbeddedMeetingOptions => Lookup<bool>(Setting.EnableAuthForEmbeddedMeetingOptions);

        public string SpecificMeetingOptionsVersion => Lookup<string>(Setting.SpecificMeetingOptionsVersion);

        public bool EnableClientSideInviteeList => Lookup<bool>(Setting.EnableClientSideInviteeList);

        public bool EnableThirdPartyProviderValidation => Lookup<bool>(Setting.EnableThirdPartyProviderValidation);

        public string MeetingOptionsDomainOverride => Lookup<string>(Setting.MeetingOptionsDomainOverride);

        public string MeetingOptionsDebugQsps => Lookup<string>(Setting.MeetingOptionsDebugQsps);

        public bool EnableMeetingOptionsRingFromTeams => Lookup<bool>(Setting.EnableMeetingOptionsRingFromTeams);

        public string MiddleTierAltAudienceUrl => Lookup<string>(Setting.MiddleTierAltAudienceUrl);

        public string AuthZBaseUrl => Lookup<string>(Setting.AuthZBaseUrl);

        public string AuthZPath => Lookup<string>(Setting.AuthZPath);

        public bool EnableTSAuthCookieForMeetingOptions => Lookup<bool>(Setting.EnableTSAuthCookieForMeetingOptions);

        public bool EnableMeetNowPrefetch => Lookup<bool>(Setting.EnableMeetNowPrefetch);

        public string MinStableTeamsAddinEMOVersion => Lookup<string>(Setting.MinStableTeamsAddinEMOVersion);

        public bool EnableEveryMeetingOnline => Lookup<bool>(Setting.EnableEveryMeetingOnline);

        public bool EnableEMOCheckOnAppointmentItem => Lookup<bool>(Setting.EnableEMOCheckOnAppointmentItem);

        public string OutlookSettingDataRegSubKey => Lookup<string>(Setting.OutlookSettingDataRegSubKey);

        public string OutlookSettingEMORegKey => Lookup<string>(Setting.OutlookSettingEMORegKey);

        public bool EnableAccountComparisonById => Lookup<bool>(Setting.EnableAccountComparisonById);

        public string AadInstance => Lookup<string>(Setting.AadInstance);

        public bool EnableTenantComparison => Lookup<bool>(Setting.EnableTenantComparison);

        public bool EnableUpgradePlainMeeting => Lookup<bool>(Setting.EnableUpgradePlainMeeting);

        public bool EnableUpgradeSplitMeeting => Lookup<bool>(Setting.EnableUpgradeSplitMeeting);

        public bool DisableEMOOnAccountComparisonFailure => Lookup<bool>(Setting.DisableEMOOnAccountComparisonFailure);

        public string EmbeddedMeetingOptionsSkin => Lookup<string>(Setting.EmbeddedMeetingOptionsSkin);

        public string EmbeddedMeetingOptionsAgent => Lookup<string>(Setting.EmbeddedMeetingOptionsAgent);

        public bool EnableUseCurrentBuildRegistryKey => Lookup<bool>(Setting.EnableUseCurrentBuildRegistryKey);

        public bool EnableEMOForDelegates => Lookup<bool>(Setting.EnableEMOForDelegates);

        public bool EnableRemoveEMOForSentItems => Lookup<bool>(Setting.EnableRemoveEMOForSentItems);

        public bool EnableAppointmentToMeetingConversion => Lookup<bool>(Setting.EnableAppointmentToMeetingConversion);

        public bool EnableRemoveTeamsMeetingOnClearedBlob => Lookup<bool>(Setting.EnableRemoveTeamsMeetingOnClearedBlob);

        public bool EnableGetFullApplicationDirectoryPath => Lookup<bool>(Setting.EnableGetFullApplicationDirectoryPath);

        public bool EnableRemoveTeamsMeetingOnClearedBlobForSentItems => Lookup<bool>(Setting.EnableRemoveTeamsMeetingOnClearedBlobForSentItems);

        public bool EnableSendingCreateForOccurrenceOfNonTeamsSeries => Lookup<bool>(Setting.EnableSendingCreateForOccurrenceOfNonTeamsSeries);

        public bool EnableClearAppointmentPropertiesOnDiscardedDraft => Lookup<bool>(Setting.EnableClearAppointmentPropertiesOnDiscardedDraft);

        public bool EnableRemovingTeamsMeetingOnCancelInvitation => Lookup<bool>(Setting.EnableRemovingTeamsMeetingOnCancelInvitation);

        public bool DisableEMOOnDontHostOnlineClick => Lookup<bool>(Setting.DisableEMOOnDontHostOnlineClick);

        public bool EnableBlockingWebBrowserShortcuts => Lookup<bool>(Setting.EnableBlockingWebBrowserShortcuts);

        public bool EnableSpeedyMeetings => Lookup<bool>(Setting.EnableSpeedyMeetings);

        public string OutlookEMOMinVersion => Lookup<string>(Setting.OutlookEMOMinVersion);

        public bool EnableEMOMinOutlookVersionComparison => Lookup<bool>(Setting.EnableEMOMinOutlookVersionComparison);

        public bool EnableConversationIdTelemetryForRemoveMeetingBlob => Lookup<bool>(Setting.EnableConversationIdTelemetryForRemoveMeetingBlob);

        public string OutlookCalendarOptionRegPath => Lookup<string>(Setting.OutlookCalendarOptionRegPath);

        public string OutlookPoliciesCalendarOptionRegPath => Lookup<string>(Setting.OutlookPoliciesCalendarOptionRegPath);

        public string OutlookShortenEventsRegKey => Lookup<string>(Setting.OutlookShortenEventsRegKey);
        public string OutlookShortenEvents => registryEditorService.TryReadHKCURegistryValue<string>(Lookup<string>(Setting.OutlookCalendarOptionRegPath), Lookup<string>(Setting.OutlookShortenEventsRegKey));

        public string EndEarlyShortRegKey => Lookup<string>(Setting.EndEarlyShortRegKey);
        public int EndEarlyShort => registryEditorService.TryReadHKCURegistryValue<int>(Lookup<string>(Setting.OutlookCalendarOptionRegPath), Lookup<string>(Setting.EndEarlyShortRegKey));
        public string EndEarlyLongRegKey => Lookup<string>(Setting.EndEarlyLongRegKey);
        public int EndEarlyLong => registryEditorService.TryReadHKCURegistryValue<int>(Lookup<string>(Setting.OutlookCalendarOptionRegPath), Lookup<string>(Setting.EndEarlyLongRegKey));

        public bool EnableStoringTeamsMeetingUrlOnOutlook => Lookup<bool>(Setting.EnableStoringTeamsMeetingUrlOnOutlook);
        public bool EnableRemovingTeamsMeetingUrlFromOutlook => Lookup<bool>(Setting.EnableRemovingTeamsMeetingUrlFromOutlook);

        public int DefaultShortMeetingAdjustmentMinutes => Lookup<int>(Setting.DefaultShortMeetingAdjustmentMinutes);

        public int DefaultLongMeetingAdjustmentMinutes => Lookup<int>(Setting.DefaultLongMeetingAdjustmentMinutes);

        public bool EMOCheckIfAppointemntIsForAttendee => Lookup<bool>(Setting.EMOCheckIfAppointemntIsForAttendee);

        public bool EnableInviteMaxCount => Lookup<bool>(Setting.EnableInviteMaxCount);

        public int MaxInviteeCount => Lookup<int>(Setting.MaxInviteeCount);

        public bool EnableAddDefaultProxyConfigOnAuthProxyFailure => Lookup<bool>(Setting.EnableAddDefaultProxyConfigOnAuthProxyFailure);

        public bool EnableCreationOriginTelemetry => Lookup<bool>(Setting.EnableCreationOriginTelemetry);

        public bool EnableVariantSizeFix => Lookup<bool>(Setting.EnableVariantSizeFix);
        public bool IsEMOEnabled() => EnableEveryMeetingOnline;
        bool IsWAMSupportedByOS() => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10;
        public IList<IUserAccountData> GetTeamsUserAccounts() => string.IsNullOrEmpty(TeamsUserOID)
            ? new List<IUserAccountData>()
            : new List<IUserAccountData> { new TeamsUserAccountData(TeamsUserOID, TeamsUserUpn, CreateOrGetSettingsInstanceForUser(TeamsUserOID)) };

        #region Emb
        public bool EnableEmbeddedMeetingOptionsUserAgent => Lookup<bool>(Setting.EnableEmbeddedMeetingOptionsUserAgent);

        public bool EnableWebview2MeetingOptions => Lookup<bool>(Setting.EnableWebview2MeetingOptions);

        public bool EnableRefactoringMeetingOptions => Lookup<bool>(Setting.EnableRefactoringMeetingOptions);

        public bool EnableEscapingUrlDuringValidation => Lookup<bool>(Setting.EnableEscapingUrlDuringValidation);

        public bool EnableRestCalendarTelemetry => Lookup<bool>(Setting.EnableRestCalendarTelemetry);

        public bool EnableRemoveTeamsMeetingButton => Lookup<bool>(Setting.EnableRemoveTeamsMeetingButton);

        public bool EnableCheckForMoreThanADayEvent => Lookup<bool>(Setting.EnableCheckForMoreThanADayEvent);

        public bool EnableEMOFREOnCreate => Lookup<bool>(Setting.EnableEMOFREOnCreate);

        public bool EnableEMOFREOnRemove => Lookup<bool>(Setting.EnableEMOFREOnRemove);

        public bool EnableSendExternalUsersToMO => Lookup<bool>(Setting.EnableSendExternalUsersToMO);

        public bool EnableSchedulerServiceHttpClientDisposedFix => Lookup<bool>(Setting.EnableSchedulerServiceHttpClientDisposedFix);

        public bool EnableUseBodyFormatToDetermineBlobFormat => Lookup<bool>(Setting.EnableUseBodyFormatToDetermineBlobFormat);
        #endregion
        public bool EnableRemoveTeamsMeetingOutsideOfSettings => Lookup<bool>(Setting.EnableRemoveTeamsMeetingOutsideOfSettings);

        public bool EnablePatchForMeetingDelete => Lookup<bool>(Setting.EnablePatchForMeetingDelete);

        public bool EnableUseSafeDesktopConfigContainer => Lookup<bool>(Setting.EnableUseSafeDesktopConfigContainer);

        public string TeamsUserTID => Lookup<string>(Setting.TeamsUserTID);

        public int SchedulerServiceRequestTimeout => Lookup<int>(Setting.SchedulerServiceRequestTimeout);

        public bool EnableValidateAuthDuringMeetingCreate => Lookup<bool>(Setting.EnableValidateAuthDuringMeetingCreate);

        public int SchedulingServicePatchDelay => Lookup<int>(Setting.SchedulingServicePatchDelay);
        public bool EnableDelayRetryOnUpdate => SchedulingServicePatchDelay > 0;

        public bool DefaultRecipientAddressToSmtpAddress => Lookup<bool>(Setting.DefaultRecipientAddressToSmtpAddress);

        #region Sprint45

        public int TeamsDataBoundaryRequestRetryDelay => Lookup<int>(Setting.TeamsDataBoundaryRequestRetryDelay);

        #endregion

        public bool DisableEmoWhenTPMPComAddinPresent => Lookup<bool>(Setting.DisableEmoWhenTPMPComAddinPresent);

        public bool EnableLicenseCheckForTeamsPremium => Lookup<bool>(Setting.EnableLicenseCheckForTeamsPremium);

        public string[] KnownTPMPComAddList => Lookup<string[]>(Setting.KnownTPMPComAddList);

        public bool EnableTLS2ByDefaultGlobal => Lookup<bool>(Setting.EnableTLS2ByDefaultGlobal);
        public string WebAccountId => ReadTeamsRegistryValue<string>(nameof(WebAccountId));

        public bool IsAddOnlineMeetingFirstRunInfoShown => ReadTeamsRegistryValue<bool>(nameof(IsAddOnlineMeetingFirstRunInfoShown));

        public bool IsRemoveOnlineMeetingFirstRunInfoShown => ReadTeamsRegistryValue<bool>(nameof(IsRemoveOnlineMeetingFirstRunInfoShown));

        public bool AllowPrivateMeetNow => Lookup<bool>(Setting.AllowPrivateMeetNow);

        public long LastReadRecordId => ReadTeamsRegistryValue<long>(nameof(LastReadRecordId));

        public bool DisableOnConnectionTimingErrorFix => ReadTeamsRegistryValue<bool>(nameof(DisableOnConnectionTimingErrorFix));

        public bool EnableOnlyUpdateSkypeTeamsPropertiesOnCreate => Lookup<bool>(Setting.EnableOnlyUpdateSkypeTeamsPropertiesOnCreate);

        public bool IsWamEnabled => ReadTeamsRegistryValue<bool>(nameof(IsWamEnabled));

        public string AdalVersion => ReadTeamsRegistryValue<string>(nameof(AdalVersion));

        public string TeamsAuthKeyLogString => ReadTeamsRegistryValue<string>(nameof(TeamsAuthKeyLogString));

        public bool EnableEmblemSupport => Lookup<bool>(Setting.EnableEmblemSupport);

        public bool AddClientCacheHeaderForGetTemplatesCall => Lookup<bool>(Setting.AddClientCacheHeaderForGetTemplatesCall);
        public bool EnableMTMA => teamsState.TeamsFlavor == TeamsFlavor.Emblem && Lookup<bool>(Setting.EnableMTMA);

        public string T2ClientSignInURL => Lookup<string>(Setting.T2ClientSignInURL);

        public bool CanLogUserOid => Lookup<bool>(Setting.CanLogUserOid);

        public bool EnablePolicyBasedSpeedyMeeting => Lookup<bool>(Setting.EnablePolicyBasedSpeedyMeeting);
        public bool EnableHostDomainListServiceForAcceptedList => Lookup<bool>(Setting.EnableHostDomainListServiceForAcceptedList);

        public bool EnableWebView2SetUserAgentAPI => Lookup<bool>(Setting.EnableWebView2SetUserAgentAPI);

        public bool EnableCacheMeetingDupCheck => Lookup<bool>(Setting.EnableCacheMeetingDupCheck);

        public bool EnableCacheDelegateMeetingThreadSafe => Lookup<bool>(Setting.EnableCacheDelegateMeetingThreadSafe);

        public bool EnableNewMeetingUpgradeNoTitleFix => Lookup<bool>(Setting.EnableNewMeetingUpgradeNoTitleFix);

        public bool EnableLogSensitivityLabel => Lookup<bool>(Setting.EnableLogSensitivityLabel);

        public bool EnableSensitivityLabelErrorDetail => Lookup<bool>(Setting.EnableSensitivityLabelErrorDetail);

        public bool EnableResizeOnNavigationComplete => Lookup<bool>(Setting.EnableResizeOnNavigationComplete);

        public bool EnableInspectorModel => Lookup<bool>(Setting.EnableInspectorModel);

        public bool EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting => Lookup<bool>(Setting.EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting);

        public bool EnableRetryMSOAriaInitialization => Lookup<bool>(Setting.EnableRetryMSOAriaInitialization);

        public int RetryMSOInitializationDelayMs => Lookup<int>(Setting.RetryMSOInitializationDelayMs);

        public bool EnableNewMeetingAsync => Lookup<bool>(Setting.EnableNewMeetingAsync);

        public bool EnableMultiCloudSupport => Lookup<bool>(Setting.EnableMultiCloudSupport);

        public string TeamsUserCloud => Lookup<string>(Setting.TeamsUserCloud);

        public int TMADisableCheckTimeDelayInMs => Lookup<int>(Setting.TMADisableCheckTimeDelayInMs);

        public bool EnableTMADisableEventLogCheck => Lookup<bool>(Setting.EnableTMADisableEventLogCheck);

        public bool EnableFixForEMOFlagNotHonored => Lookup<bool>(Setting.EnableFixForEMOFlagNotHonored);

        public bool EnableDelegateMeetingRetryErasingICalUidFix => Lookup<bool>(Setting.EnableDelegateMeetingRetryErasingICalUidFix);

        public bool EnableTimeTrackingForOperation => Lookup<bool>(Setting.EnableTimeTrackingForOperation);

        public bool EnableOneAuthVerboseLogging => Lookup<bool>(Setting.EnableOneAuthVerboseLogging);

        public bool EnableOneAuthPiiLogging => Lookup<bool>(Setting.EnableOneAuthPiiLogging);

        public bool EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable => Lookup<bool>(Setting.EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable);

        public bool AddMeetingTemplatesErrorTelemetry => Lookup<bool>(Setting.AddMeetingTemplatesErrorTelemetry);

        public bool DisableEMOForDelegateFix => Lookup<bool>(Setting.DisableEMOForDelegateFix);

        public bool LogDeeplinkProtocolSetup => Lookup<bool>(Setting.LogDeeplinkProtocolSetup);

        public bool EnableDiscoverAccountsOnStartup => Lookup<bool>(Setting.EnableDiscoverAccountsOnStartup);

        public bool EnableDiscoverAccountOnReadAccountById => Lookup<bool>(Setting.EnableDiscoverAccountOnReadAccountById);

        public bool EnableLocalCachingWithinAppointmentItemModel => Lookup<bool>(Setting.EnableLocalCachingWithinAppointmentItemModel);

        public bool EnablePerformantOpenEventHandler => Lookup<bool>(Setting.EnablePerformantOpenEventHandler);

        public bool EnableCachedAppointmentItemModel => Lookup<bool>(Setting.EnableCachedAppointmentItemModel);

        public bool EnableExplorerModelForCreateAppointment => Lookup<bool>(Setting.EnableExplorerModelForCreateAppointment);

        public bool EnableExplorerModel => Lookup<bool>(Setting.EnableExplorerModel);

        public bool EnableComWrapperCreateValidation => Lookup<bool>(Setting.EnableComWrapperCreateValidation);

        public bool EnableGetTemplateHttpRequestExceptionParsing => Lookup<bool>(Setting.EnableGetTemplateHttpRequestExceptionParsing);

        public bool EnableGetTotalMemoryTelemetry => Lookup<bool>(Setting.EnableGetTotalMemoryTelemetry);

        public bool EnableNotPassingICalUidIfNull => Lookup<bool>(Setting.EnableNotPassingICalUidIfNull);

        public bool EnableApplicationModel => Lookup<bool>(Setting.EnableApplicationModel);

        public bool EnableAuthZOneRequestPerUserFix => Lookup<bool>(Setting.EnableAuthZOneRequestPerUserFix);
        public bool EnableOnlyCallDisplayWhenNoRegisteredInspector => Lookup<bool>(Setting.EnableOnlyCallDisplayWhenNoRegisteredInspector);

        public bool EnableNotSendingInvalidEmail => Lookup<bool>(Setting.EnableNotSendingInvalidEmail);

        public bool EnableRecipientModel => Lookup<bool>(Setting.EnableRecipientModel);

        public bool EnableGetStringPropertyComExceptionsAsVerbose => Lookup<bool>(Setting.EnableGetStringPropertyComExceptionsAsVerbose);

        public bool EnablePerformantSendEventHandler => Lookup<bool>(Setting.EnablePerformantSendEventHandler);

        public bool EnableStopEventViewerReadWhenErrors => Lookup<bool>(Setting.EnableStopEventViewerReadWhenErrors);

        public bool EnableDeepLinkServiceToCheckTeamsInstallation => Lookup<bool>(Setting.EnableDeepLinkServiceToCheckTeamsInstallation);

        public bool EnableCacheSerializationOnWrite => Lookup<bool>(Setting.EnableCacheSerializationOnWrite);

        public bool EnableNativeBatchedUpdateForMAPIProperties => Lookup<bool>(Setting.EnableNativeBatchedUpdateForMAPIProperties);

        public bool ShouldCaptureTSAuthTokenDetails => Lookup<bool>(Setting.ShouldCaptureTSAuthTokenDetails);

        public bool DisableMeetingCreationFromMeetingModelConstructor => Lookup<bool>(Setting.DisableMeetingCreationFromMeetingModelConstructor);
    }
}
