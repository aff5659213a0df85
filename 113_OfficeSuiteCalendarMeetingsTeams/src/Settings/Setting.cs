/*
 * Lists every configurable option as a member of one enum and attaches each member's fallback
 * value through System.ComponentModel.DefaultValueAttribute, so a key and its default sit
 * together. The enum holds no logic of its own. A caller gets a default by reflecting over the
 * member's field, reading the attribute's Value, and casting it to the type the attribute was
 * built with. Those types differ from member to member, among them bool, int, string, string
 * arrays, members of other enums and DateTime, so no single cast fits every member. Regions and
 * the free-standing group comments only arrange members for reading and have no effect on compiled
 * values.
 */
using System;
using System.ComponentModel;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// With no access modifier, this top-level enum is internal to its assembly. Members get
    /// implicit int values in declaration order starting at zero, so EnableLogging is 0,
    /// LoggingLevel is 1 and EnableMeetingAddin is 2. If any stored data or comparison relies on
    /// these numbers, inserting or reordering a member shifts every later value, while appending at
    /// the end leaves existing values unchanged.
    /// </summary>
    enum Setting
    {
        #region Logging

        /// <summary>
        /// A literal true or false selects the bool constructor of DefaultValueAttribute, so Value
        /// is a boxed bool that must be unboxed as bool rather than parsed from text; the same
        /// holds for every true or false default below.
        /// </summary>
        [DefaultValue(true)]
        EnableLogging,//    enablelogging
        /// <summary>
        /// A member of another enum goes through the object constructor, so Value is the boxed
        /// LogLevel member itself, and a reader casts it back to LogLevel instead of parsing a
        /// name.
        /// </summary>
        [DefaultValue(LogLevel.Info)]
        LoggingLevel,//    logginglevel

        #endregion Logging
        #region Teams customization
        /// <summary>
        /// In this group only EnableMeetingAddin starts false, while the three permission-style
        /// flags after it start true.
        /// </summary>
        [DefaultValue(false)]
        EnableMeetingAddin,
        [DefaultValue(true)]
        AllowOutlookAddin,
        [DefaultValue(true)]
        AllowPrivateMeetingScheduling,
        [DefaultValue(true)]
        AllowPrivateMeetNow,
        /// <summary>
        /// Like LoggingLevel, this default and the next are boxed members of TeamsUpgradeMode and
        /// PreferredMeetingProviderForIslandsMode, passed through the object constructor.
        /// </summary>
        [DefaultValue(TeamsUpgradeMode.TeamsOnly)]
        UpgradePolicyMode,
        [DefaultValue(PreferredMeetingProviderForIslandsMode.Teams)]
        MeetingProviderForIslandsMode,
        #endregion

        #region Endpoint configuration
        [DefaultValue(false)]
        EnablePstn,//    enablepstn
        /// <summary>
        /// String defaults select the string constructor and are stored verbatim. The service URL
        /// has no trailing slash but the audience URL below has one, so code that joins a path onto
        /// either has to handle the separator for that member.
        /// </summary>
        [DefaultValue("https://api.scheduler.teams.microsoft.com")]
        SchedulerServiceUrl,//      schedulerserviceurl
        [DefaultValue("https://scheduler.teams.microsoft.com/")]
        AudienceUrl,//      audienceurl
        [DefaultValue("<artifacts-audience-id>")]
        ArtifactsAudienceId,//  artifactsaudienceid
        /// <summary>
        /// The base ends in a slash and both template paths below start without one, so plain
        /// concatenation gives exactly one slash between them, e.g. the base followed by
        /// meetingTemplate/descriptions. With System.Uri, the trailing slash also makes a relative
        /// path resolve under prod/ instead of replacing that last segment.
        /// </summary>
        [DefaultValue("https://teams.microsoft.com/api/artifacts/prod/")]
        ArtifactsBaseUrl,//    artifactsbaseurl
        [DefaultValue("meetingTemplate/descriptions")]
        MeetingTemplatesDescriptionPath,//     meetingtemplatesdescriptionpath
        [DefaultValue("meetingTemplate/meeting")]
        MeetingTemplatesUpdateOptionsPath,//   meetingtemplatesupdateoptionspath
        #endregion Endpoint configuration

        #region functional settings
        [DefaultValue(false)]
        EnableMeetingTemplates,//   enablemeetingtemplates
        [DefaultValue(false)]
        IncludeTenantTemplates,//   includetenanttemplates
        [DefaultValue(false)]
        EnableEduTemplates,//       enableedutemplates
        [DefaultValue(false)]
        EnableProtectedMeeting,//   enableprotectedmeeting
        [DefaultValue(false)]
        EnableWebinar,//           enablewebinar
        [DefaultValue(false)]
        EnableTownHall,//          enabletownhall
        [DefaultValue(false)]
        EnableVirtualAppointment,// enablevirtualappointment
        [DefaultValue(false)]
        EnableB2CTemplatesInInspector,//              enableb2ctemplatesininspector
        /// <summary>
        /// An array argument goes through the object constructor, so Value is a string array, here
        /// holding two category names; a reader must cast to string[] rather than to string.
        /// </summary>
        [DefaultValue(new[] { "EducationFaculty", "EducationStudent" })]
        ValidEduCategoryList,//                     valideducategorylist
        /// <summary>
        /// This default is a zero-length string array, not null, so a loop over it runs zero times,
        /// and a check for null alone does not treat it as unset.
        /// </summary>
        [DefaultValue(new string[] { })]
        FilteredTemplateIdList,//                   filteredtemplateidlist
        [DefaultValue(false)]
        ByPassEnableEduTemplates,//   bypassenableedutemplates

        #endregion functional settings

        #region MiddleTier endpoint configuration

        /// <summary>
        /// The audience is the host root with a trailing slash, and the service URL below ends in a
        /// slash after its path. That lets GetTotalMemberCountsPath, written without a leading
        /// slash, be appended by concatenation.
        /// </summary>
        [DefaultValue("https://teams.microsoft.com/")]
        MiddleTierAudienceUrl,//    middletieraudienceurl
        [DefaultValue("https://teams.microsoft.com/api/mt/amer/")]
        MiddleTierServiceUrl,
        [DefaultValue("beta/email/getTotalMemberCounts")]
        GetTotalMemberCountsPath,
        [DefaultValue(false)]
        EnableUsingEndpointFromAuthService,
        [DefaultValue(false)]
        EnableArtifactsEndpointFromAuthService,
        /// <summary>
        /// Backslashes are escaped in this regular string literal, so the stored text has single
        /// backslashes between segments. The %APPDATA% token stays literal text; expanding it, for
        /// example with Environment.ExpandEnvironmentVariables, is left to whatever reads the
        /// value.
        /// </summary>
        [DefaultValue("%APPDATA%\\Microsoft\\Teams\\meeting-addin\\Cache\\MeetingAddin")]
        FileCacheDirectory,//     filecachedirectory
        [DefaultValue("config-cache")]
        ConfigCacheName,//     configcachename
        [DefaultValue("meeting-templates-cache")]
        MeetingTemplatesCacheName,//  meetingtemplatescachename
        /// <summary>
        /// 86400 and the two 604800 defaults below are bare ints, and the attribute records no
        /// unit. 604800 equals 7 × 86400, so if all three are read in one unit, endpoint overrides
        /// and tenant-id maps expire seven times later than cached meeting templates.
        /// </summary>
        [DefaultValue(86400)]
        MeetingTemplatesCacheExpirationDelay,//   meetingtemplatescacheexpirationdelay
        [DefaultValue(true)]
        EnableMeetingTemplatesCaching, //    enablemeetingtemplatescaching
        [DefaultValue(604800)]
        EndpointOverrideExpirationDelay,
        [DefaultValue(604800)]
        TenantIdMapExpirationDelay,
        [DefaultValue("")]
        AriaToken,//    ariatoken
        [DefaultValue(false)]
        EnableDataBoundarySupport,//    enabledataboundarysupport
        [DefaultValue(true)]
        EnableDataBoundaryRequestRetry,//    enabledataboundaryrequestretry
        [DefaultValue("")]
        AriaCollectorUrl,//    ariacollectorurl
        /// <summary>
        /// The default is an object literal with two keys, row and eudb, each mapped to a collector
        /// URL. It uses single quotes so it fits inside a C# string without escapes. Strict JSON
        /// forbids single quotes, so whatever parses this value has to accept them.
        /// </summary>
        [DefaultValue("{'row': 'https://mobile.pipe.aria.microsoft.com/Collector/3.0/', 'eudb': 'https://eu-teams.events.data.microsoft.com/Collector/3.0/'}")]
        AriaCollectorUrlConfig,//    ariacollectorurlconfig
        #endregion MiddleTier setting

        #region Teams client settings

        /// <summary>
        /// Empty-string defaults here and elsewhere are zero-length strings, not null, so
        /// string.IsNullOrEmpty reports them as empty while a null check alone does not.
        /// </summary>
        [DefaultValue("")]
        TeamsVersion,//    teamsversion
        [DefaultValue("")]
        TeamsRing,
        [DefaultValue("")]
        TeamsEnvironment,
        [DefaultValue(1033)]
        Language,//   language
        [DefaultValue(false)]
        EnableSso,//   enablesso
        [DefaultValue(false)]
        EnableMeetingAddinPrefetch,//    enablemeetingaddinprefetch
        [DefaultValue(true)]
        EnableResubscribeAppointmentSendEventsForUpgradeMeeting,
        [DefaultValue(false)]
        EnableDelegateMeetingPrefetch,
        /// <summary>
        /// The three expiry defaults are each 30 and the init timer is 120. Any unit appears only
        /// in the member names; the attribute stores bare ints.
        /// </summary>
        [DefaultValue(30)]
        MeetingAddinCacheExpiryInDays,
        [DefaultValue(30)]
        MeetingAddinDelegateCacheExpiryInDays,
        [DefaultValue(30)]
        MeetingAddinMeetNowCacheExpiryInDays,
        [DefaultValue(120)]
        MeetingAddinCacheInitTimerInSeconds,
        /// <summary>
        /// The (Type, string) constructor is used because a DateTime cannot be an attribute
        /// argument. It converts the text through DateTime's TypeConverter with the invariant
        /// culture when the attribute is created, and if that conversion throws, the attribute
        /// catches the exception and leaves Value null.
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        MeetingAddinCacheMinimumCreatedTime,

        [DefaultValue(false)]
        EnableSkipSchedulerForMeetingOccurrenceUpdate,
        [DefaultValue(1)]
        UpdateMeetingRetryCounts,

        [DefaultValue(false)]
        EnableTeamsAndOrganizerAccountTenantComparison,
        [DefaultValue(false)]
        EnableTelemetryUsingMsoAriaTelemetry,

        [DefaultValue(false)]
        EnableCustomAddinVersionInTelemetry,

        [DefaultValue(true)]
        EnableConcurrentTaskManagerTelemetry,

        [DefaultValue(false)]
        EnableMeetingModelRefreshAfterMeetingOptionsClose,
        #endregion Teams client settings
        #region CompositeClient settings

        /// <summary>
        /// The identity-style members in this region default to false or to empty text, never to
        /// null.
        /// </summary>
        [DefaultValue(false)]
        IsUserLoggedInToTeams,

        [DefaultValue("")]
        TeamsDeviceId,

        [DefaultValue("")]
        TeamsUserOID,

        [DefaultValue("")]
        TeamsMachineId,

        [DefaultValue("")]
        TeatordaNoSessionId,
        #endregion CompositeClient settings

        #region CustomConnectionLimit setting

        [DefaultValue(false)]
        EnableCustomConnectionLimit,
        /// <summary>
        /// This default of 2 sits beside EnableCustomConnectionLimit, which defaults to false. Each
        /// attribute holds its own value, so changing one default leaves the other as it is.
        /// </summary>
        [DefaultValue(2)]
        CustomConnectionLimit,

        #endregion CustomConnectionLimit setting

        #region Teams meeting scheduling settings

        /// <summary>
        /// Another boxed enum member, UserResolverType.None, passed through the object constructor;
        /// a reader casts it back to UserResolverType.
        /// </summary>
        [DefaultValue(UserResolverType.None)]
        OwnerResolutionModes,

        [DefaultValue(true)]
        CheckCalendarPermissionsForScheduling,
        [DefaultValue(false)]
        CheckCalendarPermissionsForMeetNow,
        [DefaultValue(false)]
        EnableAsyncMeetingCancel,
        [DefaultValue(true)]
        EnableAsyncMeetingUpdate,
        [DefaultValue(true)]
        ReportAccurateLoadTime,
        [DefaultValue(60)]
        AccurateLoadTimeReporterTimerInterval,
        [DefaultValue(5)]
        MaxOutlookEventsToRead,
        [DefaultValue("")]
        TeamsUserUpn,

        [DefaultValue(true)]
        EnableJoinFromAddin,
        [DefaultValue(false)]
        EnsureJoinUrlEncoded,
        [DefaultValue(false)]
        EnableOnBehalfOfScheduling,
        [DefaultValue(false)]
        CheckDelegatePermissionsForScheduling,
        [DefaultValue(true)]
        ReleaseComObjects,
        [DefaultValue(true)]
        BypassBrowserForJoin,
        [DefaultValue("msteams")]
        TeamsClientProtocolHandler,
        [DefaultValue(true)]
        BlockSchedulingTeamsMeetingOnSfbMeeting,

        [DefaultValue(false)]
        RenewExpiredCachedMeetings,
        /// <summary>
        /// Both renewal defaults are 96, against cache expiries of 30 above. Read as the member
        /// names state, with hours for renewal and days for expiry, renewal would begin 96 hours,
        /// four days, before a 30-day expiry.
        /// </summary>
        [DefaultValue(96)]
        CacheRenewalStartTimeBeforeExpiry,
        [DefaultValue(96)]
        DelegateCacheRenewInHoursBeforeExpiry,
        /// <summary>
        /// This uses the same (Type, string) DateTime form as MeetingAddinCacheMinimumCreatedTime,
        /// so the same conversion, and null on a failed conversion, apply.
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        DelegateMeetingCacheMinCreateTime,

        [DefaultValue(false)]
        EnableTeamsMeetingForSipDevices,
        [DefaultValue(false)]
        EnableTeamsMeetingForVtcConfRoomDevices,

        [DefaultValue(true)]
        EnableEmailAddressThroughPropertyAccessor,

        //PendingApprovalTransition
        [DefaultValue(true)]
        EnableBlockingSendMeetingOperation,
        /// <summary>
        /// Of the blocking switches in this group, only the send-operation switch above and the
        /// OAuth one below default to true; all the exception- and error-specific ones start false.
        /// </summary>
        [DefaultValue(false)]
        EnableBlockingBasedOnSchedulerServiceException,
        [DefaultValue(false)]
        EnableBlockingBasedOnHttpRequestException,
        [DefaultValue(true)]
        EnableBlockingBasedOnOAuthException,

        [DefaultValue(false)]
        EnableBlockingBasedOnServerError,
        [DefaultValue(false)]
        EnableBlockingBasedOnSslError,
        [DefaultValue(false)]
        EnableBlockingBasedOnGenericError,
        [DefaultValue(false)]
        EnableBlockingBasedOnWebException,
        [DefaultValue(false)]
        EnableBlockingBasedOnNetworkError,

        [DefaultValue(false)]
        EnableAdmissionTypeInMeetingRequest,

        [DefaultValue(false)]
        EnableTeamsAccountComparison,

        [DefaultValue(false)]
        EnableGetUserIdFromSettingsFile,
        [DefaultValue(false)]
        ShowWarningOnTeamsAccountComparisionFail,
        #endregion Teams meeting scheduling settings

        [DefaultValue("https://login.microsoftonline.com/common")]
        Adal2Authority,
        [DefaultValue("<adal-client-id>")]
        Adal2ClientID,
        [DefaultValue("https://ssauth.skype.com/")]
        Adal2RedirectUri,
        [DefaultValue(false)]
        EnablePatchForBroadcast,
        [DefaultValue("")]
        DefaultThreadRoleBroadcast,
        [DefaultValue(false)]
        EnableUpdateMeetingPatchAPI,
        [DefaultValue(false)]
        EnableStampingPstnProperties2,
        [DefaultValue(false)]
        EnableSelectionChangeBackgroundInvalidate,
        [DefaultValue(false)]
        EnableTLS2ByDefault,
        [DefaultValue(false)]
        EnableStampingJoinUrlInMso,
        [DefaultValue(true)]
        EnableJoinLauncherParameters,

        [DefaultValue(false)]
        EnableDeserializationIssueFix,
        [DefaultValue(false)]
        MeetingUrlMismatch,
        [DefaultValue(false)]
        EnableOfficeDataControls,
        /// <summary>
        /// This is a boxed DataControlDiagnosticLevel member, read back the same way as
        /// LoggingLevel.
        /// </summary>
        [DefaultValue(DataControlDiagnosticLevel.Full)]
        DefaultDiagnosticLevel,
        [DefaultValue(true)]
        EnableAnonJoinBypass,
        [DefaultValue(false)]
        EnableGetJoinUrlFromMeetingItemForMSO,
        [DefaultValue(true)]
        EnableSchedulingServiceErrorCodes,
        [DefaultValue(true)]
        EnableHttpRequestExceptionParsing,
        [DefaultValue(true)]
        EnableGetTemplateHttpRequestExceptionParsing,
        [DefaultValue(false)]
        EnableAuthContextInvalidateOnSignOut,
        [DefaultValue(true)]
        EnableMSOSafelinkJoinUrlForMeetingItem,
        [DefaultValue(true)]
        EnableSendMOOnlyIfValueIsDifferent,
        /// <summary>
        /// This default and the other dotted defaults, such as OutlookEMOMinVersion,
        /// MinStableTeamsAddinEMOVersion and DeepLinkUrlProtocolVersion, have four numeric parts, a
        /// form System.Version.Parse accepts. Version compares part by part, so 10000.0.0.0 ranks
        /// above 16.0.0.13330 because 10000 is greater than 16. An ordinal string comparison ranks
        /// it below, since the character 0 sorts before 6.
        /// </summary>
        [DefaultValue("0.0.0.0")]
        OutlookSafelinkMinVersion,//oRSafelinkMinVersion
        [DefaultValue(false)]
        EnableParticipantsInInviteeList,//oREnableParticipantsInInviteeList
        [DefaultValue(true)]
        EnableDelegateFixForRESTBasedSharedCalendar,//oREnableDelegateFixForRESTBasedSharedCalendar
        [DefaultValue(false)]
        EnableNavigateMOToBrowser,
        [DefaultValue(false)]
        EnableSanitizeJoinUrl,

        /// <summary>
        /// A seven-entry string array through the object constructor. Every entry starts with a
        /// dot, so a string EndsWith test matches subdomains such as teams.microsoft.com but not
        /// the bare name microsoft.com, which lacks the leading dot.
        /// </summary>
        [DefaultValue(new[] { ".microsoft.com", ".microsoft.us", ".microsoftonline.cn", ".skype.com", ".live.com", ".eaglex.ic.gov", ".microsoft.scloud" })]
        HostDomainList,
        /// <summary>
        /// Its only entry, .live.com, also appears in HostDomainList, so a host under that suffix
        /// falls in both lists at once.
        /// </summary>
        [DefaultValue(new[] { ".live.com" })]
        UnsupportedJoinUrlDomainList,
        //Office Policy: Sensitivity Label for request
        [DefaultValue(false)]
        EnableUsePostOnMeetingTypeChange,
        /// <summary>
        /// This flag, and the one-character string footer below it, default independently; enabling
        /// the flag does not change the footer's default.
        /// </summary>
        [DefaultValue(false)]
        EnableSensitivityLabelOnMeetingRequest,
        [DefaultValue("_")]
        SensitivityLabelFooter,
        [DefaultValue(false)]
        EnableCacheInvalidateOnSignOut,

        [DefaultValue(false)]
        EnableBlockingUpdateMeetingOnMeetingUrlMismatch,
        [DefaultValue(true)]
        EnableMatchOnMeetupJoinInMeetingBlob,

        //OneAuth to Wam migration
        [DefaultValue(true)]
        EnableWAMRequestAuthenticator,

        [DefaultValue(false)]
        EnableOneAuthRequestAuthenticator,

        /// <summary>
        /// These two keys are plain strings stored verbatim, so their letter case is kept exactly
        /// as written.
        /// </summary>
        [DefaultValue("OneAuthAccountId")]
        OneAuthAccountIdKey,
        [DefaultValue("nativeWam")]
        NativeWamKey,
        [DefaultValue(true)]
        EnableFallbackOneAuthRequestAuthenticator,
        [DefaultValue(true)]
        EnableOneAuthSyncValidation,
        [DefaultValue(true)]
        EnableGetFullApplicationDirectoryPath,

        //Wam Migration
        [DefaultValue("https://login.windows.net")]
        WebAccountProviderId,
        /// <summary>
        /// This repeats the Adal2Authority default text, while WebAccountProviderId above uses a
        /// different host. The two authority members are separate keys, so changing one default
        /// does not touch the other.
        /// </summary>
        [DefaultValue("https://login.microsoftonline.com/common")]
        WAMAuthority,
        /// <summary>
        /// A bare int, compared or used as is; the attribute stores no meaning for the number
        /// beyond its value.
        /// </summary>
        [DefaultValue(15063)]
        MinWAMOSBuildNumber,
        [DefaultValue(true)]
        EnableAuthenticatorPerRequest,
        [DefaultValue(false)]
        EnableWAMSyncAuthValidation,
        [DefaultValue(false)]
        EnableOAuthOutlookRestartMessage,
        [DefaultValue(false)]
        EnableNewOAuthErrorMessage,
        //WAMCorporateAad_Logging
        [DefaultValue(true)]
        EnableLogTeamsRegistryHive,
        [DefaultValue(false)]
        DisableAriaTelemetry,

        //TPMP
        [DefaultValue(false)]
        EnableUpgradePlainMeeting,
        [DefaultValue(false)]
        EnableUpgradeSplitMeeting,
        [DefaultValue(true)]
        EnableJsonContractResolver,

        [DefaultValue(false)]
        EnableEmbeddedMeetingOptions,
        [DefaultValue(true)]
        EnableDoNotPrintMapiProperty,
        [DefaultValue(true)]
        EnableInspectorReleaseFix,
        [DefaultValue(false)]
        DisableDelegationCheckOnFOthersAppt,
        [DefaultValue(true)]
        BlockTeamsMeetingOnOccurence,
        [DefaultValue(false)]
        EnableUseCurrentBuildRegistryKey,
        [DefaultValue(false)]
        EnableAuthForEmbeddedMeetingOptions,

        [DefaultValue("")]
        SpecificMeetingOptionsVersion,
        [DefaultValue(false)]
        EnableClientSideInviteeList,

        #region UseEMOForOutlookMeeting
        [DefaultValue(false)]
        EnableThirdPartyProviderValidation,
        [DefaultValue("")]
        MeetingOptionsDomainOverride,
        [DefaultValue("")]
        MeetingOptionsDebugQsps,
        [DefaultValue(false)]
        EnableMeetingOptionsRingFromTeams,
        [DefaultValue("https://api.spaces.skype.com")]
        MiddleTierAltAudienceUrl,
        [DefaultValue("https://teams.microsoft.com/api/authsvc/")]
        AuthZBaseUrl,
        [DefaultValue("v1.0/authz")]
        AuthZPath,
        [DefaultValue(false)]
        EnableTSAuthCookieForMeetingOptions,
        [DefaultValue(true)]
        EnableMeetNowPrefetch,
        [DefaultValue("10000.0.0.0")]
        MinStableTeamsAddinEMOVersion,
        [DefaultValue(false)]
        EnableEveryMeetingOnline,
        [DefaultValue(false)]
        EnableEMOCheckOnAppointmentItem,
        /// <summary>
        /// The registry paths here and further down have no hive prefix, so a caller picks a root
        /// key before opening them. Their escaped backslashes become single separators, and the
        /// value name below is a separate member from its subkey.
        /// </summary>
        [DefaultValue("Software\\Microsoft\\Office\\Outlook\\Settings\\Data")]
        OutlookSettingDataRegSubKey,
        [DefaultValue("global_OnlineMeetings_EnabledByDefault")]
        OutlookSettingEMORegKey,
        [DefaultValue(false)]
        EnableAccountComparisonById,
        /// <summary>
        /// The {0} is a composite-format placeholder, so string.Format with one argument fills it.
        /// For example, an argument of x yields the authority host followed by /x, and formatting
        /// with no argument throws FormatException.
        /// </summary>
        [DefaultValue("https://login.microsoftonline.com/{0}")]
        AadInstance,
        [DefaultValue(false)]
        EnableTenantComparison,
        [DefaultValue(false)]
        DisableEMOOnAccountComparisonFailure,
        [DefaultValue("olk-win")]
        EmbeddedMeetingOptionsSkin,
        [DefaultValue("embed")]
        EmbeddedMeetingOptionsAgent,
        [DefaultValue(false)]
        EnableEMOForDelegates,
        [DefaultValue(false)]
        EnableRemoveEMOForSentItems,
        [DefaultValue(false)]
        EnableSendingCreateForOccurrenceOfNonTeamsSeries,
        [DefaultValue(false)]
        EnableClearAppointmentPropertiesOnDiscardedDraft,
        [DefaultValue(false)]
        EnableAppointmentToMeetingConversion,
        #endregion UseEMOForOutlookMeeting

        [DefaultValue(false)]
        EnableRemoveTeamsMeetingOnClearedBlob,
        [DefaultValue(false)]
        EnableSupportForO365GroupCalendar,
        [DefaultValue(false)]
        EnableEmbeddedMeetingOptionsUserAgent,
        [DefaultValue(false)]
        EnableRemoveTeamsMeetingOnClearedBlobForSentItems,
        [DefaultValue(false)]
        EnableRemovingTeamsMeetingOnCancelInvitation,
        [DefaultValue(false)]
        DisableEMOOnDontHostOnlineClick,
        [DefaultValue(false)]
        EnableBlockingWebBrowserShortcuts,
        [DefaultValue(false)]
        EnableStoringTeamsMeetingUrlOnOutlook,
        [DefaultValue(false)]
        EnableRemovingTeamsMeetingUrlFromOutlook,
        [DefaultValue(false)]
        EnableSpeedyMeetings,
        /// <summary>
        /// This and the policies path below differ only by the Policies segment after Software. The
        /// three value names that follow are plain strings looked up under whichever path is
        /// opened.
        /// </summary>
        [DefaultValue("Software\\Microsoft\\Office\\16.0\\Outlook\\Options\\Calendar")]
        OutlookCalendarOptionRegPath,
        [DefaultValue("Software\\Policies\\Microsoft\\Office\\16.0\\Outlook\\Options\\Calendar")]
        OutlookPoliciesCalendarOptionRegPath,
        [DefaultValue("ShortenEvents")]
        OutlookShortenEventsRegKey,
        [DefaultValue("EndEarlyLong")]
        EndEarlyLongRegKey,
        [DefaultValue("EndEarlyShort")]
        EndEarlyShortRegKey,
        /// <summary>
        /// The long and short adjustments default to 10 and 5, matching EndEarlyLong and
        /// EndEarlyShort by name; both are bare ints in the attribute.
        /// </summary>
        [DefaultValue(10)]
        DefaultLongMeetingAdjustmentMinutes,
        [DefaultValue(5)]
        DefaultShortMeetingAdjustmentMinutes,
        
        [DefaultValue(true)]
        EnableConversationIdTelemetryForRemoveMeetingBlob,

        [DefaultValue("16.0.0.13330")]
        OutlookEMOMinVersion,
        [DefaultValue(false)]
        EnableEMOMinOutlookVersionComparison,
        [DefaultValue(true)]
        EMOCheckIfAppointemntIsForAttendee,
        [DefaultValue(false)]
        EnableWebview2MeetingOptions,
        [DefaultValue(false)]
        EnableRefactoringMeetingOptions,

        [DefaultValue(false)]
        EnableInviteMaxCount,
        /// <summary>
        /// 750 sits beside EnableInviteMaxCount, which defaults to false; the two are separate
        /// members with separate defaults.
        /// </summary>
        [DefaultValue(750)]
        MaxInviteeCount,

#region Proxy switching

        [DefaultValue(true)]
        EnableEscapingUrlDuringValidation,
        [DefaultValue(false)]
        EnableAddDefaultProxyConfigOnAuthProxyFailure,
#endregion Proxy switching

        [DefaultValue(false)]
        EnableRestCalendarTelemetry,

        [DefaultValue(false)]
        EnableRemoveTeamsMeetingButton,

        [DefaultValue(false)]
        EnableCheckForMoreThanADayEvent,

        [DefaultValue(true)]
        EnableCreationOriginTelemetry,
        [DefaultValue(false)]
        EnableEMOFREOnCreate,
        [DefaultValue(false)]
        EnableEMOFREOnRemove,
        [DefaultValue(true)]
        EnableSchedulerServiceHttpClientDisposedFix,
        
        [DefaultValue(true)]
        EnableUseBodyFormatToDetermineBlobFormat,

        [DefaultValue(true)]
        EnableRemoveTeamsMeetingOutsideOfSettings,

        [DefaultValue(true)]
        EnablePatchForMeetingDelete,

        [DefaultValue(true)]
        EnableUseSafeDesktopConfigContainer,
        [DefaultValue(false)]
        EnableSendExternalUsersToMO,
        [DefaultValue("")]
        TeamsUserTID,
        [DefaultValue(20)]
        SchedulerServiceRequestTimeout,
        [DefaultValue(false)]
        EnableValidateAuthDuringMeetingCreate,
        
        /// <summary>
        /// A zero int default, stored through the int constructor like the other numeric defaults.
        /// </summary>
        [DefaultValue(0)]
        SchedulingServicePatchDelay,

        [DefaultValue(true)]
        DefaultRecipientAddressToSmtpAddress,

        [DefaultValue(true)]
        EnableVariantSizeFix,

        [DefaultValue(1000)]
        TeamsDataBoundaryRequestRetryDelay,

        [DefaultValue(true)]
        DisableEmoWhenTPMPComAddinPresent,
        
        /// <summary>
        /// A one-entry string array passed through the object constructor, read back as string[]
        /// like HostDomainList.
        /// </summary>
        [DefaultValue(new[] { "ZoomOutlookPlugin.OutlookConnector" })]
        KnownTPMPComAddList,

        [DefaultValue(false)]
        EnableLicenseCheckForTeamsPremium,

        [DefaultValue(true)]
        EnableTLS2ByDefaultGlobal,

        [DefaultValue(true)]
        EnableOnlyUpdateSkypeTeamsPropertiesOnCreate,

        [DefaultValue(true)]
        EnableEmblemSupport,

        [DefaultValue(false)]
        EnableAllowPrivateMeetingSchedulingPolicy,

        [DefaultValue(true)]
        AddClientCacheHeaderForGetTemplatesCall,

        [DefaultValue(true)]
        EnableMTMA,

        /// <summary>
        /// Unlike TeamsClientProtocolHandler, this default already includes the :// separator, so
        /// it can be used as a URI prefix without adding anything.
        /// </summary>
        [DefaultValue("msteams://")]
        T2ClientSignInURL,

        [DefaultValue(false)]
        EnableActiveTeamsFlavorChangedEvent,

        [DefaultValue("1.0.0.0")]
        DeepLinkUrlProtocolVersion,

        [DefaultValue(true)]
        EnableRegisteringDeepLinkUrlProtocolVersion,

        [DefaultValue(true)]
        CanLogUserOid,

        [DefaultValue(false)]
        EnableSensitivityLabelErrorDetail,

        [DefaultValue(false)]
        EnableLogSensitivityLabel,

        [DefaultValue(true)]
        EnablePolicyBasedSpeedyMeeting,

        [DefaultValue(true)]
        EnableMeetingOptionsDropdownForDelegateMeetings,

        [DefaultValue(true)]
        EnableHostDomainListServiceForAcceptedList,

        [DefaultValue(true)]
        EnableWebView2SetUserAgentAPI,

        [DefaultValue(true)]
        EnableRetryMSOAriaInitialization,

        /// <summary>
        /// This one and TMADisableCheckTimeDelayInMs name milliseconds, while
        /// TeamsDataBoundaryRequestRetryDelay above names no unit; all three are bare ints.
        /// </summary>
        [DefaultValue(2000)]
        RetryMSOInitializationDelayMs,

        [DefaultValue(true)]
        EnableNewMeetingUpgradeNoTitleFix,

        [DefaultValue("")]
        TeamsUserCloud,

        [DefaultValue(false)]
        EnableMultiCloudSupport,

        [DefaultValue(5000)]
        TMADisableCheckTimeDelayInMs,

        [DefaultValue(true)]
        EnableTMADisableEventLogCheck,

        [DefaultValue(true)]
        EnableFixForEMOFlagNotHonored,

        [DefaultValue(true)]
        EnableDelegateMeetingRetryErasingICalUidFix,

        [DefaultValue(true)]
        EnableTimeTrackingForOperation,

        [DefaultValue(false)]
        EnableOneAuthVerboseLogging,

        [DefaultValue(false)]
        EnableOneAuthPiiLogging,

        [DefaultValue(false)]
        EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable,

        [DefaultValue(true)]
        AddMeetingTemplatesErrorTelemetry,

        [DefaultValue(true)]
        DisableEMOForDelegateFix,

        [DefaultValue(true)]
        LogDeeplinkProtocolSetup,

        [DefaultValue(false)]
        EnableDiscoverAccountsOnStartup,

        [DefaultValue(false)]
        EnableDiscoverAccountOnReadAccountById,

        [DefaultValue(true)]
        EnableNewMeetingAsync,

        [DefaultValue(true)]
        EnableLocalCachingWithinAppointmentItemModel,

        [DefaultValue(true)]
        EnablePerformantOpenEventHandler,

        [DefaultValue(true)]
        EnableCachedAppointmentItemModel,

        [DefaultValue(false)]
        EnableExplorerModelForCreateAppointment,

        [DefaultValue(false)]
        EnableExplorerModel,

        [DefaultValue(false)]
        EnableComWrapperCreateValidation,

        [DefaultValue(true)]
        EnableOnlyCallDisplayWhenNoRegisteredInspector,

        [DefaultValue(true)]
        EnableRecipientModel,

        [DefaultValue(false)]
        EnableNotSendingInvalidEmail,

        [DefaultValue(true)]
        EnableCacheMeetingDupCheck,

        [DefaultValue(false)]
        EnableCacheDelegateMeetingThreadSafe,

        [DefaultValue(true)]
        EnableGetTotalMemoryTelemetry,

        [DefaultValue(false)]
        EnableNotPassingICalUidIfNull,

        [DefaultValue(false)]
        EnableApplicationModel,

        [DefaultValue(true)]
        EnableResizeOnNavigationComplete,

        [DefaultValue(false)]
        EnableInspectorModel,

        [DefaultValue(true)]
        EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting,

        [DefaultValue(true)]
        EnableGetStringPropertyComExceptionsAsVerbose,

        [DefaultValue(false)]
        EnablePerformantSendEventHandler,

        [DefaultValue(false)]
        EnableStopEventViewerReadWhenErrors,

        [DefaultValue(false)]
        EnableDeepLinkServiceToCheckTeamsInstallation,

        [DefaultValue(true)]
        EnableCacheSerializationOnWrite,

        [DefaultValue(false)]
        EnableNativeBatchedUpdateForMAPIProperties,

        [DefaultValue(true)]
        EnableAuthZOneRequestPerUserFix,

        [DefaultValue(true)]
        ShouldCaptureTSAuthTokenDetails,

        [DefaultValue(true)]
        DisableMeetingCreationFromMeetingModelConstructor,

        /// <summary>
        /// Appending new members after this one keeps every earlier member's number. Because this
        /// line already ends with a trailing comma, which C# allows on the last enum member, an
        /// appended member needs no edit here.
        /// </summary>
        [DefaultValue(false)]
        TeamsUserRemovedFromSettingsFile,
    }
}
