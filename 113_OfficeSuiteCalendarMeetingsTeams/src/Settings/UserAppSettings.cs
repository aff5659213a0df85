/*
 * Exposes one user's app settings as typed, read-only properties, and each read hands a Setting
 * key and this user's oid to the inherited LookupSettingForUser. No value is cached in this class,
 * so every property read performs a new lookup. The constructor passes the setting containers,
 * logger and Teams state to SettingsBase and keeps only the oid. Some properties combine several
 * lookups or check the Teams flavor, and the cache directory properties build paths from
 * FileLocationConstants, the oid and the Emblem setting. A large group of members throw
 * InvalidUserSettingException, naming themselves and the oid, instead of returning a value;
 * Language is the only property with a setter, and six flags are read through Lookup with the key
 * alone.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Meetings.Teams.Discovery;
using OfficeSuite.Calendar.Meetings.Teams.Exceptions;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Class to hold the app settings of a single user
    /// </summary>
    internal sealed class UserAppSettings : SettingsBase, IUserAppSettings, IAppSettings
    {
        /// <summary>
        /// User object id fixed at construction. It is passed to every per-user lookup, formatted
        /// into the cache folder name and put into every InvalidUserSettingException message, so
        /// one instance answers for exactly one user for its whole lifetime.
        /// </summary>
        readonly string oid;
        /// <summary>
        /// Forwards the containers, logger and Teams state unchanged to SettingsBase. The oid is
        /// kept here exactly as given, because every lookup and path below uses it.
        /// </summary>
        public UserAppSettings(string oid, IList<ISettingContainer> containers, ILogger logger, ITeamsState teamsState)
            : base(containers, logger, teamsState)
        {
            this.oid = oid;

        }

        /// <summary>
        /// True if Teams is allowed as a meeting provider
        /// </summary>
        public bool IsTeamsProviderAllowed => true;

        /// <summary>
        /// Like most members below, this is an expression-bodied property, so each read makes a
        /// fresh lookup with its own Setting key and the oid. A caller that reads it in a loop pays
        /// for one lookup per read.
        /// </summary>
        public bool AllowOutlookAddin => LookupSettingForUser<bool>(Setting.AllowOutlookAddin, oid);

        public bool AllowPrivateMeetingScheduling => LookupSettingForUser<bool>(Setting.AllowPrivateMeetingScheduling, oid);
        
        /// <summary>
        /// Enum-typed settings pass the enum as the type argument, so any conversion from the
        /// stored form to TeamsUpgradeMode happens inside the inherited lookup and not in this
        /// class.
        /// </summary>
        public TeamsUpgradeMode UpgradePolicyMode => LookupSettingForUser<TeamsUpgradeMode>(Setting.UpgradePolicyMode, oid);

        public PreferredMeetingProviderForIslandsMode MeetingProviderForIslandsMode => LookupSettingForUser<PreferredMeetingProviderForIslandsMode>(Setting.MeetingProviderForIslandsMode, oid);

        /// <summary>
        /// EnableLogging and LoggingLevel are separate lookups that this class does not relate to
        /// each other. A caller that needs both must read both, and reading the level does not
        /// check the enable flag.
        /// </summary>
        public bool EnableLogging => LookupSettingForUser<bool>(Setting.EnableLogging, oid);

        public LogLevel LoggingLevel => LookupSettingForUser<LogLevel>(Setting.LoggingLevel, oid);

        public bool EnableMeetingAddin => LookupSettingForUser<bool>(Setting.EnableMeetingAddin, oid);

        public bool EnablePstn => LookupSettingForUser<bool>(Setting.EnablePstn, oid);

        /// <summary>
        /// URL and path strings are returned exactly as the lookup yields them. This class does no
        /// trimming, validation or joining of base URLs with paths; that is left to whoever reads
        /// them.
        /// </summary>
        public string SchedulerServiceUrl => LookupSettingForUser<string>(Setting.SchedulerServiceUrl, oid);

        public string AudienceUrl => LookupSettingForUser<string>(Setting.AudienceUrl, oid);

        public string ArtifactsAudienceId => LookupSettingForUser<string>(Setting.ArtifactsAudienceId, oid);

        public string ArtifactsBaseUrl => LookupSettingForUser<string>(Setting.ArtifactsBaseUrl, oid);

        public string MeetingTemplatesDescriptionPath => LookupSettingForUser<string>(Setting.MeetingTemplatesDescriptionPath, oid);

        public string MeetingTemplatesUpdateOptionsPath => LookupSettingForUser<string>(Setting.MeetingTemplatesUpdateOptionsPath, oid);

        /// <summary>
        /// The template flags, cache name and expiration settings are all independent lookups.
        /// Enabling templates here does not force IncludeTenantTemplates or template caching on or
        /// off.
        /// </summary>
        public bool EnableMeetingTemplates => LookupSettingForUser<bool>(Setting.EnableMeetingTemplates, oid);

        public bool IncludeTenantTemplates => LookupSettingForUser<bool>(Setting.IncludeTenantTemplates, oid);

        public bool EnableProtectedMeeting => LookupSettingForUser<bool>(Setting.EnableProtectedMeeting, oid);

        public bool EnableWebinar => LookupSettingForUser<bool>(Setting.EnableWebinar, oid);

        public bool EnableTownHall => LookupSettingForUser<bool>(Setting.EnableTownHall, oid);

        public bool EnableVirtualAppointment => LookupSettingForUser<bool>(Setting.EnableVirtualAppointment, oid);

        public bool EnableB2CTemplatesInInspector => LookupSettingForUser<bool>(Setting.EnableB2CTemplatesInInspector, oid);

        public bool EnableEduTemplates => LookupSettingForUser<bool>(Setting.EnableEduTemplates, oid);

        /// <summary>
        /// Array settings come straight from the lookup as a string array. This class applies no
        /// null check, filtering or deduplication, so callers must handle whatever contents the
        /// lookup returns.
        /// </summary>
        public string[] ValidEduCategoryList => LookupSettingForUser<string[]>(Setting.ValidEduCategoryList, oid);

        public string[] FilteredTemplateIdList => LookupSettingForUser<string[]>(Setting.FilteredTemplateIdList, oid);

        public bool ByPassEnableEduTemplates => LookupSettingForUser<bool>(Setting.ByPassEnableEduTemplates, oid);

        public string MiddleTierServiceUrl => LookupSettingForUser<string>(Setting.MiddleTierServiceUrl, oid);

        public string GetTotalMemberCountsPath => LookupSettingForUser<string>(Setting.GetTotalMemberCountsPath, oid);

        public bool EnableResubscribeAppointmentSendEventsForUpgradeMeeting => LookupSettingForUser<bool>(Setting.EnableResubscribeAppointmentSendEventsForUpgradeMeeting, oid);

        public string MiddleTierAudienceUrl => LookupSettingForUser<string>(Setting.MiddleTierAudienceUrl, oid);

        public bool EnableUsingEndpointFromAuthService => LookupSettingForUser<bool>(Setting.EnableUsingEndpointFromAuthService, oid);

        public bool EnableArtifactsEndpointFromAuthService => LookupSettingForUser<bool>(Setting.EnableArtifactsEndpointFromAuthService, oid);

        /// <summary>
        /// Formats FileLocationConstants.CacheFolder with the oid as argument zero. This makes the
        /// per-user folder segment that every cache directory below shares, whichever root it uses.
        /// </summary>
        string CacheFolderPath => string.Format(FileLocationConstants.CacheFolder, oid);

        /// <summary>
        /// Resolves the add-in file cache directory; the root depends on EnableEmblemSupport and
        /// the final segment is always MeetingAddinCacheFolder.
        /// </summary>
        public string FileCacheDirectory
        {
            get
            {
                // Without Emblem support the path is built from parts: for root R from
                // T1RootLocation, per-user folder F from CacheFolderPath and cache folder C,
                // Path.Combine yields R, F and C joined in that order.
                if (!EnableEmblemSupport)
                {
                    return System.IO.Path.Combine(FileLocationConstants.T1RootLocation, CacheFolderPath,
                    FileLocationConstants.MeetingAddinCacheFolder);
                }

                // With Emblem support the root comes from MeetingAddinRootCacheDirectory. That
                // property reads EnableEmblemSupport again and, on this path, starts from the
                // Teams root location, so the result is TeamsRoot, F and C joined.
                return System.IO.Path.Combine(MeetingAddinRootCacheDirectory, FileLocationConstants.MeetingAddinCacheFolder);
            }
        }
        /// <summary>
        /// Resolves the base directory for cached delegate meetings, choosing the root by
        /// EnableEmblemSupport in the same way as the other cache directory properties.
        /// </summary>
        public string DelegateMeetingCacheBaseLocation
        {
            get
            {
                if (!EnableEmblemSupport)
                {
                    return System.IO.Path.Combine(FileLocationConstants.T1RootLocation, CacheFolderPath,
                    FileLocationConstants.MeetingAddinCacheFolder);
                }

                // In the Emblem case the delegate cache sits in DelegationCacheFolder under
                // MeetingAddinRootCacheDirectory, so it is a sibling of the file cache folder
                // under the same per-user root.
                return System.IO.Path.Combine(MeetingAddinRootCacheDirectory, FileLocationConstants.DelegationCacheFolder);
            }
        }
        /// <summary>
        /// Resolves the MeetNow cache directory. Both branches end in MeetNowCacheFolder, so only
        /// the root changes with the Emblem setting.
        /// </summary>
        public string MeetNowCacheDirectory
        {
            get
            {
                if (!EnableEmblemSupport)
                {
                    return System.IO.Path.Combine(FileLocationConstants.T1RootLocation, CacheFolderPath,
                    FileLocationConstants.MeetNowCacheFolder);
                }

                // With Emblem support this nests under MeetingAddinRootCacheDirectory, which
                // itself starts from the Teams root and the per-user folder.
                return System.IO.Path.Combine(MeetingAddinRootCacheDirectory, FileLocationConstants.MeetNowCacheFolder);
            }
        }
        /// <summary>
        /// Per-user root for the add-in caches. The other cache directory properties build on this
        /// same root in their Emblem branch, so changing it moves all of them.
        /// </summary>
        public string MeetingAddinRootCacheDirectory
        {
            get
            {
                if (!EnableEmblemSupport)
                {
                    // Without Emblem support the root is T1RootLocation joined with the
                    // oid-formatted per-user folder.
                    return System.IO.Path.Combine(FileLocationConstants.T1RootLocation, CacheFolderPath);
                }

                // With Emblem support the root switches to the TeamsRootLocation reported by
                // teamsState, still joined with the same per-user folder, so the same oid maps to
                // the same folder name under either root.
                return System.IO.Path.Combine(teamsState.TeamsRootLocation, CacheFolderPath);
            }
        }

        /// <summary>
        /// Reading this throws InvalidUserSettingException every time, so no per-user config cache
        /// name is available from this instance.
        /// </summary>
        public string ConfigCacheName => throw new InvalidUserSettingException("Setting " + nameof(MeetingAddinRootCacheDirectory) + " is invalid for user " + oid);
        public string MeetingTemplatesCacheName => LookupSettingForUser<string>(Setting.MeetingTemplatesCacheName, oid);

        /// <summary>
        /// Integer settings such as this expiration delay are returned unchecked. Zero or negative
        /// values pass straight through to callers, because this class applies no range.
        /// </summary>
        public int MeetingTemplatesCacheExpirationDelay => LookupSettingForUser<int>(Setting.MeetingTemplatesCacheExpirationDelay, oid);

        public bool EnableMeetingTemplatesCaching => LookupSettingForUser<bool>(Setting.EnableMeetingTemplatesCaching, oid);

        /// <summary>
        /// EndpointOverrideExpirationDelay and TenantIdMapExpirationDelay are separate lookups with
        /// no shared default in this class.
        /// </summary>
        public int EndpointOverrideExpirationDelay => LookupSettingForUser<int>(Setting.EndpointOverrideExpirationDelay, oid);

        public int TenantIdMapExpirationDelay => LookupSettingForUser<int>(Setting.TenantIdMapExpirationDelay, oid);

        public string AriaToken => LookupSettingForUser<string>(Setting.AriaToken, oid);

        /// <summary>
        /// Members written as throw expressions cover settings that this per-user view does not
        /// serve. Reading one raises InvalidUserSettingException with the member name and the oid
        /// in the message, so callers must not read them from this instance.
        /// </summary>
        public bool EnableDataBoundarySupport => throw new InvalidUserSettingException("Setting " + nameof(EnableDataBoundarySupport) + " is invalid for user " + oid);

        /// <summary>
        /// Throws on every read, like the other throw-expression members, so SfBLoadBehavior has no
        /// value in this per-user view.
        /// </summary>
        public int SfBLoadBehavior => throw new InvalidUserSettingException("Setting " + nameof(SfBLoadBehavior) + " is invalid for user " + oid);

        /// <summary>
        /// The retry flag is looked up per user, while the related EnableDataBoundarySupport just
        /// above throws; callers may read this flag but not that one.
        /// </summary>
        public bool EnableDataBoundaryRequestRetry => LookupSettingForUser<bool>(Setting.EnableDataBoundaryRequestRetry, oid);

        public string AriaCollectorUrl => LookupSettingForUser<string>(Setting.AriaCollectorUrl, oid);

        /// <summary>
        /// Teams version, environment and ring are returned as plain strings; nothing here parses
        /// or compares them.
        /// </summary>
        public string TeamsVersion => LookupSettingForUser<string>(Setting.TeamsVersion, oid);

        public string TeamsEnvironment => LookupSettingForUser<string>(Setting.TeamsEnvironment, oid);

        public string TeamsRing => LookupSettingForUser<string>(Setting.TeamsRing, oid);

        /// <summary>
        /// The only read-write property of the class, so a caller can change the language through
        /// this per-user object.
        /// </summary>
        public int Language
        {
            // Reads go through the per-user lookup with the Language key and the oid, like the
            // other integer settings.
            get => LookupSettingForUser<int>(Setting.Language, oid);
            // Writes go through the inherited Store with the Language key, so a value set here
            // reaches the settings layer and is not held in a field of this class.
            set => Store(Setting.Language, value);
        }

        public bool EnableSso => LookupSettingForUser<bool>(Setting.EnableSso, oid);

        public bool EnableMeetingAddinPrefetch => LookupSettingForUser<bool>(Setting.EnableMeetingAddinPrefetch, oid);

        public bool EnableDelegateMeetingPrefetch => LookupSettingForUser<bool>(Setting.EnableDelegateMeetingPrefetch, oid);

        /// <summary>
        /// Derived flag: both lookups must be true. The &amp;&amp; short-circuits, so with
        /// EnableDelegateMeetingPrefetch false, EnableOnBehalfOfScheduling is never read; with true
        /// and true the result is true, and with true and false it is false.
        /// </summary>
        public bool IsAllowedToPrefetchDelegateMeeting => EnableDelegateMeetingPrefetch && EnableOnBehalfOfScheduling;

        /// <summary>
        /// The three cache expiry values, for the main, delegate and MeetNow caches, are separate
        /// lookups and are not checked against one another here.
        /// </summary>
        public int MeetingAddinCacheExpiryInDays => LookupSettingForUser<int>(Setting.MeetingAddinCacheExpiryInDays, oid);

        public int MeetingAddinDelegateCacheExpiryInDays => LookupSettingForUser<int>(Setting.MeetingAddinDelegateCacheExpiryInDays, oid);

        public int MeetingAddinMeetNowCacheExpiryInDays => LookupSettingForUser<int>(Setting.MeetingAddinMeetNowCacheExpiryInDays, oid);

        /// <summary>
        /// Returned as the raw integer from the lookup; any conversion into a timer interval is up
        /// to the caller.
        /// </summary>
        public int MeetingAddinCacheInitTimerInSeconds => LookupSettingForUser<int>(Setting.MeetingAddinCacheInitTimerInSeconds, oid);

        /// <summary>
        /// The DateTime comes straight from the lookup, and this class does not compare it with any
        /// cache entry itself.
        /// </summary>
        public DateTime MeetingAddinCacheMinimumCreatedTime => LookupSettingForUser<DateTime>(Setting.MeetingAddinCacheMinimumCreatedTime, oid);
        public bool EnableSkipSchedulerForMeetingOccurrenceUpdate => LookupSettingForUser<bool>(Setting.EnableSkipSchedulerForMeetingOccurrenceUpdate, oid);

        /// <summary>
        /// Retry count returned as stored; a zero or negative count is not clamped here.
        /// </summary>
        public int UpdateMeetingRetryCounts => LookupSettingForUser<int>(Setting.UpdateMeetingRetryCounts, oid);

        public bool EnableTeamsAndOrganizerAccountTenantComparison => LookupSettingForUser<bool>(Setting.EnableTeamsAndOrganizerAccountTenantComparison, oid);

        public bool EnableTelemetryUsingMsoAriaTelemetry => LookupSettingForUser<bool>(Setting.EnableTelemetryUsingMsoAriaTelemetry, oid);

        public bool EnableCustomAddinVersionInTelemetry => LookupSettingForUser<bool>(Setting.EnableCustomAddinVersionInTelemetry, oid);

        public bool EnableConcurrentTaskManagerTelemetry => LookupSettingForUser<bool>(Setting.EnableConcurrentTaskManagerTelemetry, oid);

        public bool EnableMeetingModelRefreshAfterMeetingOptionsClose => LookupSettingForUser<bool>(Setting.EnableMeetingModelRefreshAfterMeetingOptionsClose, oid);

        /// <summary>
        /// Login state is read as a stored setting for this oid rather than worked out by this
        /// class.
        /// </summary>
        public bool IsUserLoggedInToTeams => LookupSettingForUser<bool>(Setting.IsUserLoggedInToTeams, oid);

        /// <summary>
        /// Teams device, user and machine identifiers are looked up as strings and returned
        /// unchanged.
        /// </summary>
        public string TeamsDeviceId => LookupSettingForUser<string>(Setting.TeamsDeviceId, oid);

        public string TeamsUserOID => LookupSettingForUser<string>(Setting.TeamsUserOID, oid);

        public string TeamsMachineId => LookupSettingForUser<string>(Setting.TeamsMachineId, oid);

        public string TeatordaNoSessionId => LookupSettingForUser<string>(Setting.TeatordaNoSessionId, oid);

        public bool EnableSupportForO365GroupCalendar => LookupSettingForUser<bool>(Setting.EnableSupportForO365GroupCalendar, oid);

        /// <summary>
        /// The enable flag and the limit below are independent lookups, so CustomConnectionLimit is
        /// returned even when EnableCustomConnectionLimit is false; callers must check the flag
        /// themselves.
        /// </summary>
        public bool EnableCustomConnectionLimit => LookupSettingForUser<bool>(Setting.EnableCustomConnectionLimit, oid);

        public int CustomConnectionLimit => LookupSettingForUser<int>(Setting.CustomConnectionLimit, oid);

        /// <summary>
        /// Enum setting resolved by the lookup into UserResolverType; how its values are combined
        /// is not decided here.
        /// </summary>
        public UserResolverType OwnerResolutionModes => LookupSettingForUser<UserResolverType>(Setting.OwnerResolutionModes, oid);

        /// <summary>
        /// Separate permission-check flags for scheduling and MeetNow; setting one does not imply
        /// the other.
        /// </summary>
        public bool CheckCalendarPermissionsForScheduling => LookupSettingForUser<bool>(Setting.CheckCalendarPermissionsForScheduling, oid);

        public bool CheckCalendarPermissionsForMeetNow => LookupSettingForUser<bool>(Setting.CheckCalendarPermissionsForMeetNow, oid);
        /// <summary>
        /// The async cancel and update flags are independent lookups with no shared switch in this
        /// class.
        /// </summary>
        public bool EnableAsyncMeetingCancel => LookupSettingForUser<bool>(Setting.EnableAsyncMeetingCancel, oid);
        public bool EnableAsyncMeetingUpdate => LookupSettingForUser<bool>(Setting.EnableAsyncMeetingUpdate, oid);
        public bool ReportAccurateLoadTime => LookupSettingForUser<bool>(Setting.ReportAccurateLoadTime, oid);
        /// <summary>
        /// Interval returned as stored, with no minimum enforced here; it is independent of the
        /// ReportAccurateLoadTime flag above.
        /// </summary>
        public int AccurateLoadTimeReporterTimerInterval => LookupSettingForUser<int>(Setting.AccurateLoadTimeReporterTimerInterval, oid);

        /// <summary>
        /// Upper bound supplied by settings; this class does not check it for zero or negative
        /// values.
        /// </summary>
        public int MaxOutlookEventsToRead => LookupSettingForUser<int>(Setting.MaxOutlookEventsToRead, oid);

        public string TeamsUserUpn => LookupSettingForUser<string>(Setting.TeamsUserUpn, oid);

        public string HomeUserUpn => LookupSettingForUser<string>(Setting.TeamsUserUpn, oid);

        public bool EnableJoinFromAddin => LookupSettingForUser<bool>(Setting.EnableJoinFromAddin, oid);

        public bool EnsureJoinUrlEncoded => LookupSettingForUser<bool>(Setting.EnsureJoinUrlEncoded, oid);

        /// <summary>
        /// Also feeds IsAllowedToPrefetchDelegateMeeting, which reads it only when delegate
        /// prefetch is enabled.
        /// </summary>
        public bool EnableOnBehalfOfScheduling => LookupSettingForUser<bool>(Setting.EnableOnBehalfOfScheduling, oid);

        public bool CheckDelegatePermissionsForScheduling => LookupSettingForUser<bool>(Setting.CheckDelegatePermissionsForScheduling, oid);

        public bool ReleaseComObjects => LookupSettingForUser<bool>(Setting.ReleaseComObjects, oid);

        public bool BypassBrowserForJoin => LookupSettingForUser<bool>(Setting.BypassBrowserForJoin, oid);

        public bool BlockSchedulingTeamsMeetingOnSfbMeeting => LookupSettingForUser<bool>(Setting.BlockSchedulingTeamsMeetingOnSfbMeeting, oid);

        public bool RenewExpiredCachedMeetings => LookupSettingForUser<bool>(Setting.RenewExpiredCachedMeetings, oid);

        /// <summary>
        /// The renewal offsets for the main and delegate caches are separate integer lookups,
        /// returned without any range check.
        /// </summary>
        public int CacheRenewalStartTimeBeforeExpiry => LookupSettingForUser<int>(Setting.CacheRenewalStartTimeBeforeExpiry, oid);

        public int DelegateCacheRenewInHoursBeforeExpiry => LookupSettingForUser<int>(Setting.DelegateCacheRenewInHoursBeforeExpiry, oid);

        public DateTime DelegateMeetingCacheMinCreateTime => LookupSettingForUser<DateTime>(Setting.DelegateMeetingCacheMinCreateTime, oid);

        public bool EnableTeamsMeetingForSipDevices => LookupSettingForUser<bool>(Setting.EnableTeamsMeetingForSipDevices, oid);

        public bool EnableTeamsMeetingForVtcConfRoomDevices => LookupSettingForUser<bool>(Setting.EnableTeamsMeetingForVtcConfRoomDevices, oid);

        public bool EnableEmailAddressThroughPropertyAccessor => LookupSettingForUser<bool>(Setting.EnableEmailAddressThroughPropertyAccessor, oid);

        /// <summary>
        /// Every blocking flag from here down is its own lookup. This class combines none of them,
        /// so EnableBlockingSendMeetingOperation does not gate the per-error flags that follow.
        /// </summary>
        public bool EnableBlockingSendMeetingOperation => LookupSettingForUser<bool>(Setting.EnableBlockingSendMeetingOperation, oid);

        public bool EnableBlockingBasedOnSchedulerServiceException => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnSchedulerServiceException, oid);

        public bool EnableBlockingBasedOnHttpRequestException => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnHttpRequestException, oid);

        public bool EnableBlockingBasedOnOAuthException => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnOAuthException, oid);

        public bool EnableBlockingBasedOnServerError => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnServerError, oid);

        public bool EnableBlockingBasedOnSslError => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnSslError, oid);

        public bool EnableBlockingBasedOnGenericError => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnGenericError, oid);

        public bool EnableBlockingBasedOnWebException => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnWebException, oid);

        public bool EnableBlockingBasedOnNetworkError => LookupSettingForUser<bool>(Setting.EnableBlockingBasedOnNetworkError, oid);

        public bool EnableAdmissionTypeInMeetingRequest => LookupSettingForUser<bool>(Setting.EnableAdmissionTypeInMeetingRequest, oid);

        /// <summary>
        /// True only when MTMA is off and the comparison setting is on. For example, with Emblem
        /// flavor and the MTMA setting true, EnableMTMA is true, so this returns false without
        /// reading EnableTeamsAccountComparison; with any other flavor, EnableMTMA is false and the
        /// setting decides the result.
        /// </summary>
        public bool EnableTeamsAccountComparison => !EnableMTMA && LookupSettingForUser<bool>(Setting.EnableTeamsAccountComparison, oid);

        public bool EnableGetUserIdFromSettingsFile => LookupSettingForUser<bool>(Setting.EnableGetUserIdFromSettingsFile, oid);

        public bool ShowWarningOnTeamsAccountComparisionFail => LookupSettingForUser<bool>(Setting.ShowWarningOnTeamsAccountComparisionFail, oid);

        /// <summary>
        /// The Adal2 authority, client ID and redirect URI are three separate string lookups,
        /// returned as stored and never combined here.
        /// </summary>
        public string Adal2Authority => LookupSettingForUser<string>(Setting.Adal2Authority, oid);

        public string Adal2ClientID => LookupSettingForUser<string>(Setting.Adal2ClientID, oid);

        public string Adal2RedirectUri => LookupSettingForUser<string>(Setting.Adal2RedirectUri, oid);

        public bool EnablePatchForBroadcast => LookupSettingForUser<bool>(Setting.EnablePatchForBroadcast, oid);

        public string DefaultThreadRoleBroadcast => LookupSettingForUser<string>(Setting.DefaultThreadRoleBroadcast, oid);

        public bool EnableUpdateMeetingPatchAPI => LookupSettingForUser<bool>(Setting.EnableUpdateMeetingPatchAPI, oid);

        public bool EnableSelectionChangeBackgroundInvalidate => LookupSettingForUser<bool>(Setting.EnableSelectionChangeBackgroundInvalidate, oid);

        public bool EnableStampingPstnProperties2 => LookupSettingForUser<bool>(Setting.EnableStampingPstnProperties2, oid);

        /// <summary>
        /// The per-user TLS flag; a separate EnableTLS2ByDefaultGlobal key further down is looked
        /// up on its own and not combined with this one.
        /// </summary>
        public bool EnableTLS2ByDefault => LookupSettingForUser<bool>(Setting.EnableTLS2ByDefault, oid);

        public bool EnableStampingJoinUrlInMso => LookupSettingForUser<bool>(Setting.EnableStampingJoinUrlInMso, oid);

        public bool EnableJoinLauncherParameters => LookupSettingForUser<bool>(Setting.EnableJoinLauncherParameters, oid);

        /// <summary>
        /// True when either EnableNavigateMOToBrowser or EnableEmbeddedMeetingOptions is set for
        /// this user. The || short-circuits, so when the first is true the second is not read.
        /// </summary>
        public bool EnableLobbyOptionsForAddin => (LookupSettingForUser<bool>(Setting.EnableNavigateMOToBrowser, oid) || LookupSettingForUser<bool>(Setting.EnableEmbeddedMeetingOptions, oid));

        public bool EnableDeserializationIssueFix => LookupSettingForUser<bool>(Setting.EnableDeserializationIssueFix, oid);

        public bool MeetingUrlMismatch => LookupSettingForUser<bool>(Setting.MeetingUrlMismatch, oid);

        public bool EnableOfficeDataControls => LookupSettingForUser<bool>(Setting.EnableOfficeDataControls, oid);

        public bool EnableAnonJoinBypass => LookupSettingForUser<bool>(Setting.EnableAnonJoinBypass, oid);

        /// <summary>
        /// Enum-typed diagnostic level converted by the lookup; nothing here maps it to other
        /// data-control flags.
        /// </summary>
        public DataControlDiagnosticLevel DefaultDiagnosticLevel => LookupSettingForUser<DataControlDiagnosticLevel>(Setting.DefaultDiagnosticLevel, oid);

        public bool EnableGetJoinUrlFromMeetingItemForMSO => LookupSettingForUser<bool>(Setting.EnableGetJoinUrlFromMeetingItemForMSO, oid);

        public bool EnableSchedulingServiceErrorCodes => LookupSettingForUser<bool>(Setting.EnableSchedulingServiceErrorCodes, oid);

        public bool EnableAuthContextInvalidateOnSignOut => LookupSettingForUser<bool>(Setting.EnableAuthContextInvalidateOnSignOut, oid);

        public bool EnableMSOSafelinkJoinUrlForMeetingItem => LookupSettingForUser<bool>(Setting.EnableMSOSafelinkJoinUrlForMeetingItem, oid);

        /// <summary>
        /// The minimum version is returned as text; this class does no version parsing or
        /// comparison.
        /// </summary>
        public string OutlookSafelinkMinVersion => LookupSettingForUser<string>(Setting.OutlookSafelinkMinVersion, oid);

        public bool EnableParticipantsInInviteeList => LookupSettingForUser<bool>(Setting.EnableParticipantsInInviteeList, oid);

        public bool EnableDelegateFixForRESTBasedSharedCalendar => LookupSettingForUser<bool>(Setting.EnableDelegateFixForRESTBasedSharedCalendar, oid);

        /// <summary>
        /// Also read, directly by key, inside EnableLobbyOptionsForAddin.
        /// </summary>
        public bool EnableNavigateMOToBrowser => LookupSettingForUser<bool>(Setting.EnableNavigateMOToBrowser, oid);

        public bool EnableSanitizeJoinUrl => LookupSettingForUser<bool>(Setting.EnableSanitizeJoinUrl, oid);

        /// <summary>
        /// Host and unsupported join URL domain lists come back as arrays from the lookup, and no
        /// matching against URLs happens in this class.
        /// </summary>
        public string[] HostDomainList => LookupSettingForUser<string[]>(Setting.HostDomainList, oid);

        public string[] UnsupportedJoinUrlDomainList => LookupSettingForUser<string[]>(Setting.UnsupportedJoinUrlDomainList, oid);

        public bool EnableUsePostOnMeetingTypeChange => LookupSettingForUser<bool>(Setting.EnableUsePostOnMeetingTypeChange, oid);

        public bool EnableSensitivityLabelOnMeetingRequest => LookupSettingForUser<bool>(Setting.EnableSensitivityLabelOnMeetingRequest, oid);

        /// <summary>
        /// Footer text returned as stored, whatever the state of
        /// EnableSensitivityLabelOnMeetingRequest.
        /// </summary>
        public string SensitivityLabelFooter => LookupSettingForUser<string>(Setting.SensitivityLabelFooter, oid);

        public bool EnableCacheInvalidateOnSignOut => LookupSettingForUser<bool>(Setting.EnableCacheInvalidateOnSignOut, oid);

        public bool EnableBlockingUpdateMeetingOnMeetingUrlMismatch => LookupSettingForUser<bool>(Setting.EnableBlockingUpdateMeetingOnMeetingUrlMismatch, oid);

        public bool EnableMatchOnMeetupJoinInMeetingBlob => LookupSettingForUser<bool>(Setting.EnableMatchOnMeetupJoinInMeetingBlob, oid);

        /// <summary>
        /// IsWAMSupportedByOS is evaluated first, and in this class it throws, so reading this
        /// property raises InvalidUserSettingException before the EnableWAMRequestAuthenticator
        /// setting is looked up.
        /// </summary>
        public bool EnableWAMRequestAuthenticator => IsWAMSupportedByOS() && LookupSettingForUser<bool>(Setting.EnableWAMRequestAuthenticator, oid);

        public string WebAccountProviderId => LookupSettingForUser<string>(Setting.WebAccountProviderId, oid);

        public string WAMAuthority => LookupSettingForUser<string>(Setting.WAMAuthority, oid);

        /// <summary>
        /// Build number threshold returned as a raw integer; the OS check in this class does not
        /// read it.
        /// </summary>
        public int MinWAMOSBuildNumber => LookupSettingForUser<int>(Setting.MinWAMOSBuildNumber, oid);

        public bool EnableAuthenticatorPerRequest => LookupSettingForUser<bool>(Setting.EnableAuthenticatorPerRequest, oid);

        public bool EnableWAMSyncAuthValidation => LookupSettingForUser<bool>(Setting.EnableWAMSyncAuthValidation, oid);

        /// <summary>
        /// Emblem flavor forces true without a lookup, because || short-circuits on the flavor
        /// check; for any other flavor the per-user setting decides.
        /// </summary>
        public bool EnableOneAuthRequestAuthenticator => teamsState.TeamsFlavor == TeamsFlavor.Emblem || LookupSettingForUser<bool>(Setting.EnableOneAuthRequestAuthenticator, oid);

        /// <summary>
        /// Both OneAuth account members throw on every read, so this per-user view gives neither
        /// the key nor the id.
        /// </summary>
        public string OneAuthAccountIdKey => throw new InvalidUserSettingException("Setting " + nameof(OneAuthAccountIdKey) + " is invalid for user " + oid);

        public string OneAuthAccountId => throw new InvalidUserSettingException("Setting " + nameof(OneAuthAccountId) + " is invalid for user " + oid);

        /// <summary>
        /// The registry-style key name is looked up per user, while the NativeWam value just below
        /// throws, so callers can get the key but not the value from this instance.
        /// </summary>
        public string NativeWamKey => LookupSettingForUser<string>(Setting.NativeWamKey, oid);

        public string NativeWam => throw new InvalidUserSettingException("Setting " + nameof(NativeWam) + " is invalid for user " + oid);

        /// <summary>
        /// Fallback and sync-validation flags for OneAuth are plain lookups and are not tied to
        /// EnableOneAuthRequestAuthenticator.
        /// </summary>
        public bool EnableFallbackOneAuthRequestAuthenticator => LookupSettingForUser<bool>(Setting.EnableFallbackOneAuthRequestAuthenticator, oid);

        public bool EnableOneAuthSyncValidation => LookupSettingForUser<bool>(Setting.EnableOneAuthSyncValidation, oid);

        public bool EnableOAuthOutlookRestartMessage => LookupSettingForUser<bool>(Setting.EnableOAuthOutlookRestartMessage, oid);

        public bool EnableNewOAuthErrorMessage => LookupSettingForUser<bool>(Setting.EnableNewOAuthErrorMessage, oid);

        public bool EnableLogTeamsRegistryHive => LookupSettingForUser<bool>(Setting.EnableLogTeamsRegistryHive, oid);
        public bool DisableAriaTelemetry => LookupSettingForUser<bool>(Setting.DisableAriaTelemetry, oid);

        public bool EnableJsonContractResolver => LookupSettingForUser<bool>(Setting.EnableJsonContractResolver, oid);

        /// <summary>
        /// Also read directly by key inside EnableLobbyOptionsForAddin.
        /// </summary>
        public bool EnableEmbeddedMeetingOptions => LookupSettingForUser<bool>(Setting.EnableEmbeddedMeetingOptions, oid);

        public bool EnableDoNotPrintMapiProperty => LookupSettingForUser<bool>(Setting.EnableDoNotPrintMapiProperty, oid);

        public bool EnableInspectorReleaseFix => LookupSettingForUser<bool>(Setting.EnableInspectorReleaseFix, oid);

        public bool DisableDelegationCheckOnFOthersAppt => LookupSettingForUser<bool>(Setting.DisableDelegationCheckOnFOthersAppt, oid);

        public bool BlockTeamsMeetingOnOccurence => LookupSettingForUser<bool>(Setting.BlockTeamsMeetingOnOccurence, oid);

        public bool EnableAuthForEmbeddedMeetingOptions => LookupSettingForUser<bool>(Setting.EnableAuthForEmbeddedMeetingOptions, oid);

        public string SpecificMeetingOptionsVersion => LookupSettingForUser<string>(Setting.SpecificMeetingOptionsVersion, oid);

        public bool EnableClientSideInviteeList => LookupSettingForUser<bool>(Setting.EnableClientSideInviteeList, oid);

        public bool EnableThirdPartyProviderValidation => LookupSettingForUser<bool>(Setting.EnableThirdPartyProviderValidation, oid);

        /// <summary>
        /// Override and debug strings are returned as stored; an empty or null value is not
        /// replaced with a default here.
        /// </summary>
        public string MeetingOptionsDomainOverride => LookupSettingForUser<string>(Setting.MeetingOptionsDomainOverride, oid);

        public string MeetingOptionsDebugQsps => LookupSettingForUser<string>(Setting.MeetingOptionsDebugQsps, oid);

        public bool EnableMeetingOptionsRingFromTeams => LookupSettingForUser<bool>(Setting.EnableMeetingOptionsRingFromTeams, oid);

        public string MiddleTierAltAudienceUrl => LookupSettingForUser<string>(Setting.MiddleTierAltAudienceUrl, oid);

        public string AuthZBaseUrl => LookupSettingForUser<string>(Setting.AuthZBaseUrl, oid);

        public string AuthZPath => LookupSettingForUser<string>(Setting.AuthZPath, oid);

        public bool EnableTSAuthCookieForMeetingOptions => LookupSettingForUser<bool>(Setting.EnableTSAuthCookieForMeetingOptions, oid);

        public bool EnableMeetNowPrefetch => LookupSettingForUser<bool>(Setting.EnableMeetNowPrefetch, oid);

        public string MinStableTeamsAddinEMOVersion => LookupSettingForUser<string>(Setting.MinStableTeamsAddinEMOVersion, oid);

        /// <summary>
        /// Read by IsEMOEnabled, which returns false when this is false and throws otherwise.
        /// </summary>
        public bool EnableEveryMeetingOnline => LookupSettingForUser<bool>(Setting.EnableEveryMeetingOnline, oid);

        public bool EnableEMOCheckOnAppointmentItem => LookupSettingForUser<bool>(Setting.EnableEMOCheckOnAppointmentItem, oid);

        /// <summary>
        /// Registry sub-key and key names are only returned as strings; no registry access happens
        /// in this class.
        /// </summary>
        public string OutlookSettingDataRegSubKey => LookupSettingForUser<string>(Setting.OutlookSettingDataRegSubKey, oid);

        public string OutlookSettingEMORegKey => LookupSettingForUser<string>(Setting.OutlookSettingEMORegKey, oid);

        public bool EnableAccountComparisonById => LookupSettingForUser<bool>(Setting.EnableAccountComparisonById, oid);

        public string AadInstance => LookupSettingForUser<string>(Setting.AadInstance, oid);

        public bool EnableTenantComparison => LookupSettingForUser<bool>(Setting.EnableTenantComparison, oid);

        public bool EnableUpgradePlainMeeting => LookupSettingForUser<bool>(Setting.EnableUpgradePlainMeeting, oid);

        public bool EnableUpgradeSplitMeeting => LookupSettingForUser<bool>(Setting.EnableUpgradeSplitMeeting, oid);

        public bool DisableEMOOnAccountComparisonFailure => LookupSettingForUser<bool>(Setting.DisableEMOOnAccountComparisonFailure, oid);

        public string EmbeddedMeetingOptionsSkin => LookupSettingForUser<string>(Setting.EmbeddedMeetingOptionsSkin, oid);

        public string EmbeddedMeetingOptionsAgent => LookupSettingForUser<string>(Setting.EmbeddedMeetingOptionsAgent, oid);

        public bool EnableUseCurrentBuildRegistryKey => LookupSettingForUser<bool>(Setting.EnableUseCurrentBuildRegistryKey, oid);

        public bool EnableEMOForDelegates => LookupSettingForUser<bool>(Setting.EnableEMOForDelegates, oid);

        public bool EnableRemoveEMOForSentItems => LookupSettingForUser<bool>(Setting.EnableRemoveEMOForSentItems, oid);

        public bool EnableAppointmentToMeetingConversion => LookupSettingForUser<bool>(Setting.EnableAppointmentToMeetingConversion, oid);

        public bool EnableRemoveTeamsMeetingOnClearedBlob => LookupSettingForUser<bool>(Setting.EnableRemoveTeamsMeetingOnClearedBlob, oid);

        public bool EnableGetFullApplicationDirectoryPath => LookupSettingForUser<bool>(Setting.EnableGetFullApplicationDirectoryPath, oid);

        public bool EnableRemoveTeamsMeetingOnClearedBlobForSentItems => LookupSettingForUser<bool>(Setting.EnableRemoveTeamsMeetingOnClearedBlobForSentItems, oid);

        public bool EnableSendingCreateForOccurrenceOfNonTeamsSeries => LookupSettingForUser<bool>(Setting.EnableSendingCreateForOccurrenceOfNonTeamsSeries, oid);

        public bool EnableClearAppointmentPropertiesOnDiscardedDraft => LookupSettingForUser<bool>(Setting.EnableClearAppointmentPropertiesOnDiscardedDraft, oid);

        public bool EnableRemovingTeamsMeetingOnCancelInvitation => LookupSettingForUser<bool>(Setting.EnableRemovingTeamsMeetingOnCancelInvitation, oid);

        public bool DisableEMOOnDontHostOnlineClick => LookupSettingForUser<bool>(Setting.DisableEMOOnDontHostOnlineClick, oid);

        public bool EnableBlockingWebBrowserShortcuts => LookupSettingForUser<bool>(Setting.EnableBlockingWebBrowserShortcuts, oid);

        public bool EnableSpeedyMeetings => LookupSettingForUser<bool>(Setting.EnableSpeedyMeetings, oid);

        /// <summary>
        /// Minimum version kept as a string, and the comparison flag below is a separate lookup
        /// that does not read it.
        /// </summary>
        public string OutlookEMOMinVersion => LookupSettingForUser<string>(Setting.OutlookEMOMinVersion, oid);

        public bool EnableEMOMinOutlookVersionComparison => LookupSettingForUser<bool>(Setting.EnableEMOMinOutlookVersionComparison, oid);

        public bool EnableConversationIdTelemetryForRemoveMeetingBlob => LookupSettingForUser<bool>(Setting.EnableConversationIdTelemetryForRemoveMeetingBlob, oid);

        /// <summary>
        /// The calendar option registry paths are plain string settings and are not combined with
        /// the key names that follow.
        /// </summary>
        public string OutlookCalendarOptionRegPath => LookupSettingForUser<string>(Setting.OutlookCalendarOptionRegPath, oid);

        public string OutlookPoliciesCalendarOptionRegPath => LookupSettingForUser<string>(Setting.OutlookPoliciesCalendarOptionRegPath, oid);

        /// <summary>
        /// For the shorten-events and end-early settings the registry key names are looked up per
        /// user, while the matching values throw, so only the key names are available from this
        /// instance.
        /// </summary>
        public string OutlookShortenEventsRegKey => LookupSettingForUser<string>(Setting.OutlookShortenEventsRegKey, oid);
        public string OutlookShortenEvents => throw new InvalidUserSettingException("Setting " + nameof(OutlookShortenEvents) + " is invalid for user " + oid);

        public string EndEarlyShortRegKey => LookupSettingForUser<string>(Setting.EndEarlyShortRegKey, oid);

        public int EndEarlyShort => throw new InvalidUserSettingException("Setting " + nameof(EndEarlyShort) + " is invalid for user " + oid);
        public string EndEarlyLongRegKey => LookupSettingForUser<string>(Setting.EndEarlyLongRegKey, oid);

        public int EndEarlyLong => throw new InvalidUserSettingException("Setting " + nameof(EndEarlyLong) + " is invalid for user " + oid);

        public bool EnableStoringTeamsMeetingUrlOnOutlook => LookupSettingForUser<bool>(Setting.EnableStoringTeamsMeetingUrlOnOutlook, oid);
        public bool EnableRemovingTeamsMeetingUrlFromOutlook => LookupSettingForUser<bool>(Setting.EnableRemovingTeamsMeetingUrlFromOutlook, oid);

        /// <summary>
        /// Default adjustments for short and long meetings are separate integer lookups with no
        /// check against each other.
        /// </summary>
        public int DefaultShortMeetingAdjustmentMinutes => LookupSettingForUser<int>(Setting.DefaultShortMeetingAdjustmentMinutes, oid);

        public int DefaultLongMeetingAdjustmentMinutes => LookupSettingForUser<int>(Setting.DefaultLongMeetingAdjustmentMinutes, oid);

        public bool EMOCheckIfAppointemntIsForAttendee => LookupSettingForUser<bool>(Setting.EMOCheckIfAppointemntIsForAttendee, oid);

        /// <summary>
        /// The flag and the MaxInviteeCount limit are read separately; the limit is returned
        /// whatever the flag's value.
        /// </summary>
        public bool EnableInviteMaxCount => LookupSettingForUser<bool>(Setting.EnableInviteMaxCount, oid);

        public int MaxInviteeCount => LookupSettingForUser<int>(Setting.MaxInviteeCount, oid);

        public bool EnableAddDefaultProxyConfigOnAuthProxyFailure => LookupSettingForUser<bool>(Setting.EnableAddDefaultProxyConfigOnAuthProxyFailure, oid);

        public bool EnableCreationOriginTelemetry => LookupSettingForUser<bool>(Setting.EnableCreationOriginTelemetry, oid);

        public bool EnableVariantSizeFix => LookupSettingForUser<bool>(Setting.EnableVariantSizeFix, oid);

        /// <summary>
        /// Returns false when EnableEveryMeetingOnline is false; any other outcome throws, so a
        /// caller gets a usable answer only in the disabled case.
        /// </summary>
        public bool IsEMOEnabled()
        {
            if (!EnableEveryMeetingOnline)
            {
                return false;
            }

            // Reached only after EnableEveryMeetingOnline has been read as true, and it throws
            // with the function name and the oid.
            throw new InvalidUserSettingException("Function " + nameof(IsEMOEnabled) + " is invalid for user " + oid);
        }

        /// <summary>
        /// Private and always throwing; the only caller shown is EnableWAMRequestAuthenticator,
        /// which calls it before any lookup.
        /// </summary>
        bool IsWAMSupportedByOS() => throw new InvalidUserSettingException("Function " + nameof(IsWAMSupportedByOS) + " is invalid for user " + oid);

        /// <summary>
        /// Throws on every call, so account lists cannot be obtained through this per-user object.
        /// </summary>
        public IList<IUserAccountData> GetTeamsUserAccounts() => throw new InvalidUserSettingException("Function " + nameof(GetTeamsUserAccounts) + " is invalid for user " + oid);

        #region Emb
        /// <summary>
        /// Flags in this region are plain per-user boolean lookups with no derived logic between
        /// them.
        /// </summary>
        public bool EnableEmbeddedMeetingOptionsUserAgent => LookupSettingForUser<bool>(Setting.EnableEmbeddedMeetingOptionsUserAgent, oid);

        public bool EnableWebview2MeetingOptions => LookupSettingForUser<bool>(Setting.EnableWebview2MeetingOptions, oid);

        public bool EnableRefactoringMeetingOptions => LookupSettingForUser<bool>(Setting.EnableRefactoringMeetingOptions, oid);

        public bool EnableEscapingUrlDuringValidation => LookupSettingForUser<bool>(Setting.EnableEscapingUrlDuringValidation, oid);

        public bool EnableRestCalendarTelemetry => LookupSettingForUser<bool>(Setting.EnableRestCalendarTelemetry, oid);

        public bool EnableRemoveTeamsMeetingButton => LookupSettingForUser<bool>(Setting.EnableRemoveTeamsMeetingButton, oid);

        public bool EnableCheckForMoreThanADayEvent => LookupSettingForUser<bool>(Setting.EnableCheckForMoreThanADayEvent, oid);

        public bool EnableEMOFREOnCreate => LookupSettingForUser<bool>(Setting.EnableEMOFREOnCreate, oid);

        public bool EnableEMOFREOnRemove => LookupSettingForUser<bool>(Setting.EnableEMOFREOnRemove, oid);

        public bool EnableSendExternalUsersToMO => LookupSettingForUser<bool>(Setting.EnableSendExternalUsersToMO, oid);

        public bool EnableSchedulerServiceHttpClientDisposedFix => LookupSettingForUser<bool>(Setting.EnableSchedulerServiceHttpClientDisposedFix, oid);

        public bool EnableUseBodyFormatToDetermineBlobFormat => LookupSettingForUser<bool>(Setting.EnableUseBodyFormatToDetermineBlobFormat, oid);
        #endregion
        public bool EnableRemoveTeamsMeetingOutsideOfSettings => LookupSettingForUser<bool>(Setting.EnableRemoveTeamsMeetingOutsideOfSettings, oid);

        public bool EnablePatchForMeetingDelete => LookupSettingForUser<bool>(Setting.EnablePatchForMeetingDelete, oid);

        public bool EnableUseSafeDesktopConfigContainer => LookupSettingForUser<bool>(Setting.EnableUseSafeDesktopConfigContainer, oid);

        public string TeamsUserTID => LookupSettingForUser<string>(Setting.TeamsUserTID, oid);

        /// <summary>
        /// Timeout returned as stored; this class does not convert it to a TimeSpan or clamp it.
        /// </summary>
        public int SchedulerServiceRequestTimeout => LookupSettingForUser<int>(Setting.SchedulerServiceRequestTimeout, oid);

        public bool EnableValidateAuthDuringMeetingCreate => LookupSettingForUser<bool>(Setting.EnableValidateAuthDuringMeetingCreate, oid);

        /// <summary>
        /// Delay value that EnableDelayRetryOnUpdate below is derived from.
        /// </summary>
        public int SchedulingServicePatchDelay => LookupSettingForUser<int>(Setting.SchedulingServicePatchDelay, oid);

        /// <summary>
        /// Derived: any positive delay turns this on. With 0 or a negative value it is false, and
        /// with 500 it is true; each read does a new lookup of the delay.
        /// </summary>
        public bool EnableDelayRetryOnUpdate => SchedulingServicePatchDelay > 0;

        public bool DefaultRecipientAddressToSmtpAddress => LookupSettingForUser<bool>(Setting.DefaultRecipientAddressToSmtpAddress, oid);

        #region Sprint45

        /// <summary>
        /// Retry delay returned raw and not linked to EnableDataBoundaryRequestRetry in this class.
        /// </summary>
        public int TeamsDataBoundaryRequestRetryDelay => LookupSettingForUser<int>(Setting.TeamsDataBoundaryRequestRetryDelay, oid);

        #endregion

        /// <summary>
        /// The TPMP switch and the known add-in list below are separate lookups, and no matching
        /// against installed add-ins happens here.
        /// </summary>
        public bool DisableEmoWhenTPMPComAddinPresent => LookupSettingForUser<bool>(Setting.DisableEmoWhenTPMPComAddinPresent, oid);

        public bool EnableLicenseCheckForTeamsPremium => LookupSettingForUser<bool>(Setting.EnableLicenseCheckForTeamsPremium, oid);

        public string[] KnownTPMPComAddList => LookupSettingForUser<string[]>(Setting.KnownTPMPComAddList, oid);

        public bool EnableTLS2ByDefaultGlobal => LookupSettingForUser<bool>(Setting.EnableTLS2ByDefaultGlobal, oid);

        /// <summary>
        /// The throw-expression members from here on have no per-user value; each read raises
        /// InvalidUserSettingException naming the member and the oid.
        /// </summary>
        public string WebAccountId => throw new InvalidUserSettingException("Setting " + nameof(WebAccountId) + " is invalid for user " + oid);

        public bool IsAddOnlineMeetingFirstRunInfoShown => throw new InvalidUserSettingException("Setting " + nameof(IsAddOnlineMeetingFirstRunInfoShown) + " is invalid for user " + oid);

        public bool IsRemoveOnlineMeetingFirstRunInfoShown => throw new InvalidUserSettingException("Setting " + nameof(IsRemoveOnlineMeetingFirstRunInfoShown) + " is invalid for user " + oid);

        /// <summary>
        /// Per-user lookup that is independent of AllowPrivateMeetingScheduling near the top.
        /// </summary>
        public bool AllowPrivateMeetNow => LookupSettingForUser<bool>(Setting.AllowPrivateMeetNow, oid);

        public long LastReadRecordId => throw new InvalidUserSettingException("Setting " + nameof(LastReadRecordId) + " is invalid for user " + oid);

        public bool DisableOnConnectionTimingErrorFix => throw new InvalidUserSettingException("Setting " + nameof(DisableOnConnectionTimingErrorFix) + " is invalid for user " + oid);

        public bool EnableOnlyUpdateSkypeTeamsPropertiesOnCreate => LookupSettingForUser<bool>(Setting.EnableOnlyUpdateSkypeTeamsPropertiesOnCreate, oid);

        public bool IsWamEnabled => throw new InvalidUserSettingException("Setting " + nameof(IsWamEnabled) + " is invalid for user " + oid);

        public string AdalVersion => throw new InvalidUserSettingException("Setting " + nameof(AdalVersion) + " is invalid for user " + oid);

        public string TeamsAuthKeyLogString => throw new InvalidUserSettingException("Setting " + nameof(TeamsAuthKeyLogString) + " is invalid for user " + oid);

        /// <summary>
        /// Read by every cache directory property to pick between the T1 root and the Teams root,
        /// so changing this setting moves all per-user cache paths.
        /// </summary>
        public bool EnableEmblemSupport => LookupSettingForUser<bool>(Setting.EnableEmblemSupport, oid);

        public bool AddClientCacheHeaderForGetTemplatesCall => LookupSettingForUser<bool>(Setting.AddClientCacheHeaderForGetTemplatesCall, oid);

        /// <summary>
        /// False for any Teams flavor other than Emblem, without a lookup; for Emblem the per-user
        /// setting decides. EnableTeamsAccountComparison negates this result.
        /// </summary>
        public bool EnableMTMA => teamsState.TeamsFlavor == TeamsFlavor.Emblem && LookupSettingForUser<bool>(Setting.EnableMTMA, oid);

        public string T2ClientSignInURL => LookupSettingForUser<string>(Setting.T2ClientSignInURL, oid);

        public bool CanLogUserOid => LookupSettingForUser<bool>(Setting.CanLogUserOid, oid);

        public bool EnablePolicyBasedSpeedyMeeting => LookupSettingForUser<bool>(Setting.EnablePolicyBasedSpeedyMeeting, oid);

        /// <summary>
        /// One of six flags read through Lookup with only the key, with no oid, so these do not go
        /// through the per-user lookup path.
        /// </summary>
        public bool EnableHostDomainListServiceForAcceptedList => Lookup<bool>(Setting.EnableHostDomainListServiceForAcceptedList);

        public bool EnableWebView2SetUserAgentAPI => Lookup<bool>(Setting.EnableWebView2SetUserAgentAPI);

        public bool EnableCacheMeetingDupCheck => Lookup<bool>(Setting.EnableCacheMeetingDupCheck);

        public bool EnableCacheDelegateMeetingThreadSafe => Lookup<bool>(Setting.EnableCacheDelegateMeetingThreadSafe);

        /// <summary>
        /// Back to per-user lookups with the oid, like most of the class.
        /// </summary>
        public bool EnableNewMeetingUpgradeNoTitleFix => LookupSettingForUser<bool>(Setting.EnableNewMeetingUpgradeNoTitleFix, oid);

        public bool EnableLogSensitivityLabel => LookupSettingForUser<bool>(Setting.EnableLogSensitivityLabel, oid);

        public bool EnableSensitivityLabelErrorDetail => LookupSettingForUser<bool>(Setting.EnableSensitivityLabelErrorDetail, oid);

        public bool EnableResizeOnNavigationComplete => LookupSettingForUser<bool>(Setting.EnableResizeOnNavigationComplete, oid);

        /// <summary>
        /// Throws on every read, like the run of members that follows, apart from the two
        /// Lookup-based flags and TeamsUserCloud.
        /// </summary>
        public bool EnableInspectorModel => throw new InvalidUserSettingException("Setting " + nameof(EnableInspectorModel) + " is invalid for user " + oid);

        public bool EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting => LookupSettingForUser<bool>(Setting.EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting, oid);

        public bool EnableRetryMSOAriaInitialization => throw new InvalidUserSettingException("Setting " + nameof(EnableRetryMSOAriaInitialization) + " is invalid for user " + oid);

        public int RetryMSOInitializationDelayMs => throw new InvalidUserSettingException("Setting " + nameof(RetryMSOInitializationDelayMs) + " is invalid for user " + oid);

        public bool EnableNewMeetingAsync => throw new InvalidUserSettingException("Setting " + nameof(EnableNewMeetingAsync) + " is invalid for user " + oid);

        public bool EnableMultiCloudSupport => throw new InvalidUserSettingException("Setting " + nameof(EnableMultiCloudSupport) + " is invalid for user " + oid);

        /// <summary>
        /// Looked up per user even though EnableMultiCloudSupport just above throws.
        /// </summary>
        public string TeamsUserCloud => LookupSettingForUser<string>(Setting.TeamsUserCloud, oid);

        public int TMADisableCheckTimeDelayInMs => throw new InvalidUserSettingException("Setting " + nameof(TMADisableCheckTimeDelayInMs) + " is invalid for user " + oid);

        public bool EnableTMADisableEventLogCheck => throw new InvalidUserSettingException("Setting " + nameof(EnableTMADisableEventLogCheck) + " is invalid for user " + oid);

        public bool EnableFixForEMOFlagNotHonored => throw new InvalidUserSettingException("Setting " + nameof(EnableFixForEMOFlagNotHonored) + " is invalid for user " + oid);

        public bool EnableDelegateMeetingRetryErasingICalUidFix => throw new InvalidUserSettingException("Setting " + nameof(EnableDelegateMeetingRetryErasingICalUidFix) + " is invalid for user " + oid);

        public bool EnableTimeTrackingForOperation => throw new InvalidUserSettingException("Setting " + nameof(EnableTimeTrackingForOperation) + " is invalid for user " + oid);

        public bool EnableOneAuthVerboseLogging => throw new InvalidUserSettingException("Setting " + nameof(EnableOneAuthVerboseLogging) + " is invalid for user " + oid);

        public bool EnableOneAuthPiiLogging => throw new InvalidUserSettingException("Setting " + nameof(EnableOneAuthPiiLogging) + " is invalid for user " + oid);

        public bool EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable => throw new InvalidUserSettingException("Setting " + nameof(EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable) + " is invalid for user " + oid);

        public bool AddMeetingTemplatesErrorTelemetry => throw new InvalidUserSettingException("Setting " + nameof(AddMeetingTemplatesErrorTelemetry) + " is invalid for user " + oid);

        public bool DisableEMOForDelegateFix => throw new InvalidUserSettingException("Setting " + nameof(DisableEMOForDelegateFix) + " is invalid for user " + oid);

        public bool LogDeeplinkProtocolSetup => throw new InvalidUserSettingException("Setting " + nameof(LogDeeplinkProtocolSetup) + " is invalid for user " + oid);

        public bool EnableDiscoverAccountsOnStartup => throw new InvalidUserSettingException("Setting " + nameof(EnableDiscoverAccountsOnStartup) + " is invalid for user " + oid);

        public bool EnableDiscoverAccountOnReadAccountById => throw new InvalidUserSettingException("Setting " + nameof(EnableDiscoverAccountOnReadAccountById) + " is invalid for user " + oid);

        public bool EnableLocalCachingWithinAppointmentItemModel => throw new InvalidUserSettingException("Setting " + nameof(EnableLocalCachingWithinAppointmentItemModel) + " is invalid for user " + oid);

        public bool EnablePerformantOpenEventHandler => throw new InvalidUserSettingException("Setting " + nameof(EnablePerformantOpenEventHandler) + " is invalid for user " + oid);

        public bool EnableCachedAppointmentItemModel => throw new InvalidUserSettingException("Setting " + nameof(EnableCachedAppointmentItemModel) + " is invalid for user " + oid);

        public bool EnableExplorerModelForCreateAppointment => throw new InvalidUserSettingException("Setting " + nameof(EnableExplorerModelForCreateAppointment) + " is invalid for user " + oid);

        public bool EnableExplorerModel => throw new InvalidUserSettingException("Setting " + nameof(EnableExplorerModel) + " is invalid for user " + oid);

        public bool EnableComWrapperCreateValidation => throw new InvalidUserSettingException("Setting " + nameof(EnableComWrapperCreateValidation) + " is invalid for user " + oid);

        public bool EnableGetTemplateHttpRequestExceptionParsing => throw new InvalidUserSettingException("Setting " + nameof(EnableGetTemplateHttpRequestExceptionParsing) + " is invalid for user " + oid);

        public bool EnableGetTotalMemoryTelemetry => throw new InvalidUserSettingException("Setting " + nameof(EnableGetTotalMemoryTelemetry) + " is invalid for user " + oid);

        public bool EnableNotPassingICalUidIfNull => throw new InvalidUserSettingException("Setting " + nameof(EnableNotPassingICalUidIfNull) + " is invalid for user " + oid);

        public bool EnableApplicationModel => throw new InvalidUserSettingException("Setting " + nameof(EnableApplicationModel) + " is invalid for user " + oid);

        public bool EnableAuthZOneRequestPerUserFix => throw new InvalidUserSettingException("Setting " + nameof(EnableAuthZOneRequestPerUserFix) + " is invalid for user " + oid);

        /// <summary>
        /// Read through Lookup with the key alone, like the four flags near
        /// EnableHostDomainListServiceForAcceptedList.
        /// </summary>
        public bool EnableOnlyCallDisplayWhenNoRegisteredInspector => Lookup<bool>(Setting.EnableOnlyCallDisplayWhenNoRegisteredInspector);

        /// <summary>
        /// The last of the six key-only lookups; the members after it throw again.
        /// </summary>
        public bool EnableNotSendingInvalidEmail => Lookup<bool>(Setting.EnableNotSendingInvalidEmail);

        /// <summary>
        /// Throws on every read, as do all remaining members to the end of the class.
        /// </summary>
        public bool EnableRecipientModel => throw new InvalidUserSettingException("Setting " + nameof(EnableRecipientModel) + " is invalid for user " + oid);

        public bool EnableGetStringPropertyComExceptionsAsVerbose => throw new InvalidUserSettingException("Setting " + nameof(EnableGetStringPropertyComExceptionsAsVerbose) + " is invalid for user " + oid);

        public bool EnablePerformantSendEventHandler => throw new InvalidUserSettingException("Setting " + nameof(EnablePerformantSendEventHandler) + " is invalid for user " + oid);

        public bool EnableStopEventViewerReadWhenErrors => throw new InvalidUserSettingException("Setting " + nameof(EnableStopEventViewerReadWhenErrors) + " is invalid for user " + oid);

        public bool EnableDeepLinkServiceToCheckTeamsInstallation => throw new InvalidUserSettingException("Setting " + nameof(EnableDeepLinkServiceToCheckTeamsInstallation) + " is invalid for user " + oid);

        public bool EnableCacheSerializationOnWrite => throw new InvalidUserSettingException("Setting " + nameof(EnableCacheSerializationOnWrite) + " is invalid for user " + oid);

        public bool EnableNativeBatchedUpdateForMAPIProperties => throw new InvalidUserSettingException("Setting " + nameof(EnableNativeBatchedUpdateForMAPIProperties) + " is invalid for user " + oid);

        public bool ShouldCaptureTSAuthTokenDetails => throw new InvalidUserSettingException("Setting " + nameof(ShouldCaptureTSAuthTokenDetails) + " is invalid for user " + oid);

        public bool DisableMeetingCreationFromMeetingModelConstructor => throw new InvalidUserSettingException("Setting " + nameof(DisableMeetingCreationFromMeetingModelConstructor) + " is invalid for user " + oid);
    }
}
