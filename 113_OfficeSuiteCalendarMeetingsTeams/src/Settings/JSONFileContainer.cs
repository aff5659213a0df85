/*
 * Loads a JSON settings file into a typed object with Newtonsoft.Json and hands it to a subclass
 * through ApplySettings, while a FileSystemWatcher reports later edits to that file through
 * OnFileChanged. Load and LoadAsync follow the same steps: switch watcher events off, read the
 * file with retries, apply whatever came back, log any failure, and switch events back on in a
 * finally block, so watching starts only after the first load. The change handler switches events
 * off again before calling OnFileChanged, and they stay off until the next Load or LoadAsync.
 * ApplyOutlookSettingChangesForUser passes each field of an OutlookAddinSettings object to
 * CheckChangesForUserOrFallback under its Setting key, either for a given oid or, through
 * ApplyOutlookSettingChanges, with an empty oid.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Subclasses pick TSettingClass and implement the two abstract hooks. This base class owns the
    /// watcher and the file path, reads the file but never writes to it, and marks the container
    /// read-only in its constructor.
    /// </summary>
    internal abstract class JSONFileContainer<TSettingClass> : KeyValueContainer
    {
        /// <summary>
        /// Called from the watcher's handler after events have been switched off. Nothing in this
        /// class reloads or re-enables events at that point, so later change notifications depend
        /// on a following Load or LoadAsync call.
        /// </summary>
        protected abstract void OnFileChanged();
        /// <summary>
        /// Receives the loaded object even when loading produced default(TSettingClass), which is
        /// null for reference types, for example when the file is missing or every read attempt
        /// failed. Exceptions thrown from an implementation are caught and logged by Load or
        /// LoadAsync and do not reach their callers.
        /// </summary>
        protected abstract void ApplySettings(TSettingClass settings);

        /// <summary>
        /// Created disabled in the constructor, then switched off and on by Load, LoadAsync and the
        /// change handler; all three share this single instance.
        /// </summary>
        private readonly FileSystemWatcher watcher;
        /// <summary>
        /// Fixed at construction and used both to configure the watcher and by every Load and
        /// LoadAsync, while LoadSettingsFromFile itself reads whatever path it is given.
        /// </summary>
        private readonly string settingsFilePath;

        /// <summary>
        /// Prepares state only and reads nothing from disk; the file is first read, and the watcher
        /// first armed, when Load or LoadAsync is called.
        /// </summary>
        public JSONFileContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, string settingsFilePath, ILogger logger) : base(allSettings, logger)
        {
            // Set first and unconditionally, before the path is checked; nothing in this class
            // writes settings back to the file.
            IsReadOnly = true;

            // A null or empty path is only logged. The constructor does not return here and goes
            // on to build the watcher from that same path.
            if (string.IsNullOrEmpty(settingsFilePath))
            {
                this.logger.LogError($"{nameof(JSONFileContainer<TSettingClass>)}.ctor: {nameof(settingsFilePath)} cannot be empty");
            }

            // Stored as given, with no normalisation, so the watcher and every later load use
            // exactly this string.
            this.settingsFilePath = settingsFilePath;
            watcher = new FileSystemWatcher()
            {
                Path = Path.GetDirectoryName(settingsFilePath),
                Filter = Path.GetFileName(settingsFilePath),
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                EnableRaisingEvents = false,
            };
            // Only the Changed event is subscribed. Created, Deleted and Renamed notifications are
            // not handled, but a later write to a file that has been replaced or recreated still
            // raises Changed.
            watcher.Changed += Watcher_Changed;
            // Logged even when the path check above failed, because that check does not stop the
            // constructor.
            this.logger.LogInfo($"{nameof(JSONFileContainer<TSettingClass>)}.ctor: Filesystem watcher initialized");
        }

        /// <summary>
        /// FileSystemWatcher raises this on a thread-pool thread, so OnFileChanged can run
        /// concurrently with code on other threads, including a Load already in progress elsewhere.
        /// </summary>
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Other change types fall through with no action and leave events switched on.
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                // Switching events off first absorbs the burst of Changed notifications that a
                // single save often raises, so OnFileChanged runs once per burst. Events come back
                // on only in the finally block of Load or LoadAsync.
                watcher.EnableRaisingEvents = false;
                logger.LogInfo($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(Watcher_Changed)}: {settingsFilePath} has changed. Loading settings");

                // Called after events are off. If it throws, the exception leaves the handler and
                // events stay off until a later load re-enables them.
                OnFileChanged();
            }
        }

        /// <summary>
        /// Synchronous form of LoadAsync. It reads on the calling thread, so a locked file can
        /// block the caller for up to five one-second sleeps inside LoadSettingsFromFile.
        /// </summary>
        public override void Load()
        {
            try
            {
                logger.LogDebug($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Entry");
                // Events stay off for the whole read and apply, so a write that lands meanwhile
                // does not call OnFileChanged during a load. Because the watcher does not monitor
                // while it is disabled, such a write is not reported after events are switched
                // back on either.
                watcher.EnableRaisingEvents = false;

                // The inner try catches failures from reading and from ApplySettings. The outer
                // try only sees exceptions from the debug log, the watcher toggle, or the inner
                // catch's own logging.
                try
                {
                    TSettingClass? settings = LoadSettingsFromFile(settingsFilePath);
                    // The ! operator only suppresses the nullable warning and adds no check, so a
                    // missing or unreadable file still passes default(TSettingClass) to
                    // ApplySettings.
                    ApplySettings(settings!);
                }
                catch (Exception e)
                {
                    logger.LogError($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Unhandled exception while attempting to apply settings from: {settingsFilePath}");
                    logger.LogError(e);
                }
            }
            catch (Exception e)
            {
                // Reached only when something outside the inner try throws, because the inner
                // catch handles both reading and ApplySettings failures.
                logger.LogError($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Unhandled exception while attempting to load settings from: {settingsFilePath}");
                logger.LogError(e);
            }
            finally
            {
                // Runs on every path, whether loading succeeded or failed, so the watcher is armed
                // after the first Load even when the file was absent. An exception thrown by this
                // line is outside both catch blocks and leaves the method.
                watcher.EnableRaisingEvents = true;
            }
            // Not reached if enabling the watcher in the finally block throws.
            logger.LogDebug($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Exit");
        }

        /// <summary>
        /// Follows the same steps as Load, but the file read runs through Task.Run, so the retry
        /// sleeps block a pool thread rather than the caller.
        /// </summary>
        public async override Task LoadAsync()
        {
            try
            {
                logger.LogDebug($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Entry");
                // As in Load, events are switched off before the awaited read begins, so a write
                // during the background read does not trigger OnFileChanged.
                watcher.EnableRaisingEvents = false;

                try
                {
                    // No ConfigureAwait is used, so the code after the await, including
                    // ApplySettings, resumes on the caller's synchronization context when there is
                    // one and on a pool thread otherwise.
                    var settings = await Task.Run(() => LoadSettingsFromFile(settingsFilePath));
                    ApplySettings(settings!);
                }
                catch (Exception e)
                {
                    // Also catches exceptions from the awaited Task.Run, although
                    // LoadSettingsFromFile handles its own I/O and parse errors and returns
                    // default instead of throwing them.
                    logger.LogError($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Unhandled exception while attempting to apply settings from: {settingsFilePath}");
                    logger.LogError(e);
                }
            }
            catch (Exception e)
            {
                // Reached only when the debug log, the watcher toggle, or the inner catch's
                // logging throws.
                logger.LogError($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Unhandled exception while attempting to load settings from: {settingsFilePath}");
                logger.LogError(e);
            }
            finally
            {
                // Runs when the awaited work completes or fails, not when the method first hands
                // back its Task, so events stay off for the whole background read and apply.
                watcher.EnableRaisingEvents = true;
            }
            logger.LogDebug($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadAsync)}: Exit");
        }

        /// <summary>
        /// Gets the settings from the supplied file path.
        /// Attempts to load the file 5 times with a 1000 ms sleep when file is locked.
        /// </summary>
        /// <param name="filePath">The json file path.</param>
        /// <returns>The settings object loaded from the json file.</returns>
        public TSettingClass? LoadSettingsFromFile(string filePath)
        {
            // Public and independent of the watcher and the stored path. I/O and parse failures
            // are logged rather than thrown, and in those cases the method returns
            // default(TSettingClass).
            logger.LogDebug($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadSettingsFromFile)}: Entry");
            // Starts at default, so a missing file, or five failed attempts, returns null for
            // reference types and the zero value for value types.
            TSettingClass? settings = default(TSettingClass);

            // The existence check runs once. If the file disappears after it, opening throws
            // FileNotFoundException, which derives from IOException and so takes the
            // retry-with-sleep path below.
            if (File.Exists(filePath))
            {
                // Five is the total number of tries, not the number of retries, because the
                // condition below decrements before it compares.
                int numAttempts = 5;
                bool success = false;
                do
                {
                    // The using declarations end with this try block, so the reader and stream are
                    // disposed before a catch runs and before the retry sleep. FileShare.ReadWrite
                    // lets the open succeed while another process has the file open for reading or
                    // writing, provided that process also allows sharing.
                    try
                    {
                        using FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        using StreamReader streamReader = new StreamReader(fileStream);
                        using JsonTextReader textReader = new JsonTextReader(streamReader);

                        // A fresh serializer with default settings is created on each attempt; no
                        // converters or contract resolver are configured here.
                        JsonSerializer serializer = new JsonSerializer();
                        settings = serializer.Deserialize<TSettingClass>(textReader);
                        // success is set only after Deserialize returns, so an exception thrown
                        // during deserialization keeps the loop running.
                        success = true;
                        // numAttempts is logged before the while condition decrements it, so a
                        // success on the first try reports 5 and a success on the fifth try
                        // reports 1.
                        logger.LogInfo($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadSettingsFromFile)}: Settings loaded successfully! Attempts remaining = {numAttempts}");
                    }
                    catch (IOException e)
                    {
                        // Lock and sharing conflicts land here. The exception is logged as a
                        // warning and the thread sleeps one second, blocking whichever thread
                        // called this method, before the next attempt.
                        logger.LogWarn(e);
                        Thread.Sleep(1000);
                    }
                    catch (Exception e)
                    {
                        // Any other failure, such as malformed JSON, is logged as an error and
                        // leaves success false, so it is also retried, without a sleep, until all
                        // five attempts are used. A broken file therefore logs five errors.
                        logger.LogError(e);
                        // Clearing settings here means an exception raised after the assignment,
                        // for example by the log call, still yields default unless a later attempt
                        // succeeds.
                        settings = default(TSettingClass);
                    }
                }
                while (!success && --numAttempts > 0);
            }
            else
            {
                // A missing file counts as a warning rather than an error, and it gets no retries.
                logger.LogWarn($"{nameof(JSONFileContainer<TSettingClass>)}.{nameof(LoadSettingsFromFile)}: {filePath} does not exist. Nothing to load");
            }
            // Returns the value last assigned: the parsed object after a success, otherwise
            // default.
            return settings;
        }

        /// <summary>
        /// Sends the same list of keys as ApplyOutlookSettingChangesForUser, with string.Empty as
        /// the oid, so both entry points share one list. It takes OutlookAddinSettings regardless
        /// of the TSettingClass a subclass chose.
        /// </summary>
        protected void ApplyOutlookSettingChanges(OutlookAddinSettings settings)
        {
            ApplyOutlookSettingChangesForUser(settings, oid: string.Empty);
        }

        /// <summary>
        /// Reads the fields of settings one at a time in a fixed order and passes each one, with
        /// its Setting key and the oid, to CheckChangesForUserOrFallback. No call uses the result
        /// of another. A null settings throws NullReferenceException at the first property read,
        /// before any key is passed on.
        /// </summary>
        protected void ApplyOutlookSettingChangesForUser(OutlookAddinSettings settings, string oid)
        {
            // A Setting key missing from this list is never passed on by this method, so a new
            // field on OutlookAddinSettings also needs a line here with its matching key.
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingAddin, settings.EnableMeetingAddin);
            CheckChangesForUserOrFallback(oid, Setting.EnablePstn, settings.EnablePstn);
            CheckChangesForUserOrFallback(oid, Setting.EnableSso, settings.EnableSso);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingAddinPrefetch, settings.EnableMeetingAddinPrefetch);
            CheckChangesForUserOrFallback(oid, Setting.EnableDelegateMeetingPrefetch, settings.EnableDelegateMeetingPrefetch);
            // Both cache-expiry values and the init timer go out as separate keys; no relation
            // between them is checked or enforced in this method.
            CheckChangesForUserOrFallback(oid, Setting.MeetingAddinCacheExpiryInDays, settings.MeetingAddinCacheExpiryInDays);
            CheckChangesForUserOrFallback(oid, Setting.MeetingAddinDelegateCacheExpiryInDays, settings.MeetingAddinDelegateCacheExpiryInDays);
            CheckChangesForUserOrFallback(oid, Setting.MeetingAddinCacheInitTimerInSeconds, settings.MeetingAddinCacheInitTimerInSeconds);
            CheckChangesForUserOrFallback(oid, Setting.MeetingAddinCacheMinimumCreatedTime, settings.MeetingAddinCacheMinimumCreatedTime);
            CheckChangesForUserOrFallback(oid, Setting.EnableSkipSchedulerForMeetingOccurrenceUpdate, settings.EnableSkipSchedulerForMeetingOccurrenceUpdate);
            CheckChangesForUserOrFallback(oid, Setting.EnableTeamsAndOrganizerAccountTenantComparison, settings.EnableTeamsAndOrganizerAccountTenantComparison);
            CheckChangesForUserOrFallback(oid, Setting.EnableTelemetryUsingMsoAriaTelemetry, settings.EnableTelemetryUsingMsoAriaTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableCustomAddinVersionInTelemetry, settings.EnableCustomAddinVersionInTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableConcurrentTaskManagerTelemetry, settings.EnableConcurrentTaskManagerTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingModelRefreshAfterMeetingOptionsClose, settings.EnableMeetingModelRefreshAfterMeetingOptionsClose);
            // The enable flag and the limit it pairs with are sent as two independent calls, so
            // both values are passed on even when the flag is off.
            CheckChangesForUserOrFallback(oid, Setting.EnableCustomConnectionLimit, settings.EnableCustomConnectionLimit);
            CheckChangesForUserOrFallback(oid, Setting.CustomConnectionLimit, settings.CustomConnectionLimit);
            CheckChangesForUserOrFallback(oid, Setting.OwnerResolutionModes, settings.OwnerResolutionModes);
            CheckChangesForUserOrFallback(oid, Setting.CheckCalendarPermissionsForScheduling, settings.CheckCalendarPermissionsForScheduling);
            CheckChangesForUserOrFallback(oid, Setting.CheckCalendarPermissionsForMeetNow, settings.CheckCalendarPermissionsForMeetNow);
            CheckChangesForUserOrFallback(oid, Setting.EnableAsyncMeetingCancel, settings.EnableAsyncMeetingCancel);
            CheckChangesForUserOrFallback(oid, Setting.EnableAsyncMeetingUpdate, settings.EnableAsyncMeetingUpdate);
            CheckChangesForUserOrFallback(oid, Setting.ReportAccurateLoadTime, settings.ReportAccurateLoadTime);
            CheckChangesForUserOrFallback(oid, Setting.AccurateLoadTimeReporterTimerInterval, settings.AccurateLoadTimeReporterTimerInterval);
            CheckChangesForUserOrFallback(oid, Setting.MaxOutlookEventsToRead, settings.MaxOutlookEventsToRead);
            CheckChangesForUserOrFallback(oid, Setting.EnableJoinFromAddin, settings.EnableJoinFromAddin);
            CheckChangesForUserOrFallback(oid, Setting.EnsureJoinUrlEncoded, settings.EnsureJoinUrlEncoded);
            CheckChangesForUserOrFallback(oid, Setting.EnableOnBehalfOfScheduling, settings.EnableOnBehalfOfScheduling);
            CheckChangesForUserOrFallback(oid, Setting.CheckDelegatePermissionsForScheduling, settings.CheckDelegatePermissionsForScheduling);
            CheckChangesForUserOrFallback(oid, Setting.ReleaseComObjects, settings.ReleaseComObjects);
            CheckChangesForUserOrFallback(oid, Setting.BypassBrowserForJoin, settings.BypassBrowserForJoin);
            CheckChangesForUserOrFallback(oid, Setting.BlockSchedulingTeamsMeetingOnSfbMeeting, settings.BlockSchedulingTeamsMeetingOnSfbMeeting);
            CheckChangesForUserOrFallback(oid, Setting.RenewExpiredCachedMeetings, settings.RenewExpiredCachedMeetings);
            CheckChangesForUserOrFallback(oid, Setting.CacheRenewalStartTimeBeforeExpiry, settings.CacheRenewalStartTimeBeforeExpiry);
            CheckChangesForUserOrFallback(oid, Setting.DelegateCacheRenewInHoursBeforeExpiry, settings.DelegateCacheRenewInHoursBeforeExpiry);
            CheckChangesForUserOrFallback(oid, Setting.DelegateMeetingCacheMinCreateTime, settings.DelegateMeetingCacheMinCreateTime);
            // Here the Setting key is plural and the property is singular. This line is the only
            // link between the two, so renaming either side means editing it.
            CheckChangesForUserOrFallback(oid, Setting.EnableTeamsMeetingForSipDevices, settings.EnableTeamsMeetingForSipDevice);
            CheckChangesForUserOrFallback(oid, Setting.EnableTeamsMeetingForVtcConfRoomDevices, settings.EnableTeamsMeetingForVtcConfRoomDevices);
            CheckChangesForUserOrFallback(oid, Setting.EnableEmailAddressThroughPropertyAccessor, settings.EnableEmailAddressThroughPropertyAccessor);
            // The eight EnableBlockingBasedOn keys that follow are passed on whatever this flag's
            // value is; this method does no gating between them.
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingSendMeetingOperation, settings.EnableBlockingSendMeetingOperation);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnSchedulerServiceException, settings.EnableBlockingBasedOnSchedulerServiceException);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnHttpRequestException, settings.EnableBlockingBasedOnHttpRequestException);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnOAuthException, settings.EnableBlockingBasedOnOAuthException);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnServerError, settings.EnableBlockingBasedOnServerError);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnSslError, settings.EnableBlockingBasedOnSslError);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnGenericError, settings.EnableBlockingBasedOnGenericError);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnWebException, settings.EnableBlockingBasedOnWebException);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingBasedOnNetworkError, settings.EnableBlockingBasedOnNetworkError);
            CheckChangesForUserOrFallback(oid, Setting.EnableAdmissionTypeInMeetingRequest, settings.EnableAdmissionTypeInMeetingRequest);
            CheckChangesForUserOrFallback(oid, Setting.EnableTeamsAccountComparison, settings.EnableTeamsAccountComparison);
            CheckChangesForUserOrFallback(oid, Setting.EnableGetUserIdFromSettingsFile, settings.EnableGetUserIdFromSettingsFile);
            CheckChangesForUserOrFallback(oid, Setting.ShowWarningOnTeamsAccountComparisionFail, settings.ShowWarningOnTeamsAccountComparisionFail);
            // A property absent from the JSON keeps the value OutlookAddinSettings gives it when
            // constructed, because Newtonsoft leaves unmatched properties untouched, and that
            // value is still passed on here like the rest.
            CheckChangesForUserOrFallback(oid, Setting.Adal2Authority, settings.Adal2Authority);
            CheckChangesForUserOrFallback(oid, Setting.Adal2ClientID, settings.Adal2ClientID);
            CheckChangesForUserOrFallback(oid, Setting.Adal2RedirectUri, settings.Adal2RedirectUri);
            CheckChangesForUserOrFallback(oid, Setting.EnablePatchForBroadcast, settings.EnablePatchForBroadcast);
            CheckChangesForUserOrFallback(oid, Setting.DefaultThreadRoleBroadcast, settings.DefaultThreadRoleBroadcast);
            CheckChangesForUserOrFallback(oid, Setting.EnableUpdateMeetingPatchAPI, settings.EnableUpdateMeetingPatchAPI);
            CheckChangesForUserOrFallback(oid, Setting.EnableSelectionChangeBackgroundInvalidate, settings.EnableSelectionChangeBackgroundInvalidate);
            CheckChangesForUserOrFallback(oid, Setting.EnableStampingPstnProperties2, settings.EnableStampingPstnProperties2);
            // URL, audience and path values are passed on exactly as read from the file; this
            // method does no validation, trimming or joining.
            CheckChangesForUserOrFallback(oid, Setting.SchedulerServiceUrl, settings.SchedulerServiceUrl);
            CheckChangesForUserOrFallback(oid, Setting.AudienceUrl, settings.AudienceUrl);
            CheckChangesForUserOrFallback(oid, Setting.MiddleTierServiceUrl, settings.MiddleTierServiceUrl);
            CheckChangesForUserOrFallback(oid, Setting.GetTotalMemberCountsPath, settings.GetTotalMemberCountsPath);
            CheckChangesForUserOrFallback(oid, Setting.EnableUsingEndpointFromAuthService, settings.EnableUsingEndpointFromAuthService);
            CheckChangesForUserOrFallback(oid, Setting.FileCacheDirectory, settings.FileCacheDirectory);
            CheckChangesForUserOrFallback(oid, Setting.ConfigCacheName, settings.ConfigCacheName);
            CheckChangesForUserOrFallback(oid, Setting.EndpointOverrideExpirationDelay, settings.EndpointOverrideExpirationDelay);
            CheckChangesForUserOrFallback(oid, Setting.MiddleTierAudienceUrl, settings.MiddleTierAudienceUrl);
            CheckChangesForUserOrFallback(oid, Setting.EnableTLS2ByDefault, settings.EnableTLS2ByDefault);
            CheckChangesForUserOrFallback(oid, Setting.EnableStampingJoinUrlInMso, settings.EnableStampingJoinUrlInMso);
            CheckChangesForUserOrFallback(oid, Setting.EnableJoinLauncherParameters, settings.EnableJoinLauncherParameters);
            CheckChangesForUserOrFallback(oid, Setting.AriaToken, settings.AriaToken);
            CheckChangesForUserOrFallback(oid, Setting.AriaCollectorUrl, settings.AriaCollectorUrl);
            CheckChangesForUserOrFallback(oid, Setting.MeetingUrlMismatch, settings.MeetingUrlMismatch);
            CheckChangesForUserOrFallback(oid, Setting.EnableDeserializationIssueFix, settings.EnableDeserializationIssueFix);
            CheckChangesForUserOrFallback(oid, Setting.EnableOfficeDataControls, settings.EnableOfficeDataControls);
            CheckChangesForUserOrFallback(oid, Setting.DefaultDiagnosticLevel, settings.DefaultDiagnosticLevel);
            CheckChangesForUserOrFallback(oid, Setting.EnableAnonJoinBypass, settings.EnableAnonJoinBypass);
            CheckChangesForUserOrFallback(oid, Setting.EnableGetJoinUrlFromMeetingItemForMSO, settings.EnableGetJoinUrlFromMeetingItemForMSO);
            CheckChangesForUserOrFallback(oid, Setting.EnableSchedulingServiceErrorCodes, settings.EnableSchedulingServiceErrorCodes);
            CheckChangesForUserOrFallback(oid, Setting.EnableHttpRequestExceptionParsing, settings.EnableHttpRequestExceptionParsing);
            CheckChangesForUserOrFallback(oid, Setting.EnableGetTemplateHttpRequestExceptionParsing, settings.EnableGetTemplateHttpRequestExceptionParsing);
            CheckChangesForUserOrFallback(oid, Setting.EnableAuthContextInvalidateOnSignOut, settings.EnableAuthContextInvalidateOnSignOut);
            CheckChangesForUserOrFallback(oid, Setting.EnableMSOSafelinkJoinUrlForMeetingItem, settings.EnableMSOSafelinkJoinUrlForMeetingItem);
            CheckChangesForUserOrFallback(oid, Setting.EnableSendMOOnlyIfValueIsDifferent, settings.EnableSendMOOnlyIfValueIsDifferent);
            CheckChangesForUserOrFallback(oid, Setting.OutlookSafelinkMinVersion, settings.OutlookSafelinkMinVersion);
            CheckChangesForUserOrFallback(oid, Setting.EnableParticipantsInInviteeList, settings.EnableParticipantsInInviteeList);
            CheckChangesForUserOrFallback(oid, Setting.EnableDelegateFixForRESTBasedSharedCalendar, settings.EnableDelegateFixForRESTBasedSharedCalendar);
            CheckChangesForUserOrFallback(oid, Setting.EnableNavigateMOToBrowser, settings.EnableNavigateMOToBrowser);
            CheckChangesForUserOrFallback(oid, Setting.EnableSanitizeJoinUrl, settings.EnableSanitizeJoinUrl);
            CheckChangesForUserOrFallback(oid, Setting.UnsupportedJoinUrlDomainList, settings.UnsupportedJoinUrlDomainList);
            CheckChangesForUserOrFallback(oid, Setting.EnableUsePostOnMeetingTypeChange, settings.EnableUsePostOnMeetingTypeChange);
            CheckChangesForUserOrFallback(oid, Setting.EnableSensitivityLabelOnMeetingRequest, settings.EnableSensitivityLabelOnMeetingRequest);
            CheckChangesForUserOrFallback(oid, Setting.SensitivityLabelFooter, settings.SensitivityLabelFooter);
            CheckChangesForUserOrFallback(oid, Setting.EnableCacheInvalidateOnSignOut, settings.EnableCacheInvalidateOnSignOut);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingUpdateMeetingOnMeetingUrlMismatch, settings.EnableBlockingUpdateMeetingOnMeetingUrlMismatch);
            // The WAM keys here and the OneAuth keys further down are passed on as independent
            // values; this method does not choose between authenticators.
            CheckChangesForUserOrFallback(oid, Setting.EnableWAMRequestAuthenticator, settings.EnableWAMRequestAuthenticator);
            CheckChangesForUserOrFallback(oid, Setting.WebAccountProviderId, settings.WebAccountProviderId);
            CheckChangesForUserOrFallback(oid, Setting.WAMAuthority, settings.WAMAuthority);
            CheckChangesForUserOrFallback(oid, Setting.MinWAMOSBuildNumber, settings.MinWAMOSBuildNumber);
            CheckChangesForUserOrFallback(oid, Setting.EnableAuthenticatorPerRequest, settings.EnableAuthenticatorPerRequest);
            CheckChangesForUserOrFallback(oid, Setting.EnableWAMSyncAuthValidation, settings.EnableWAMSyncAuthValidation);
            CheckChangesForUserOrFallback(oid, Setting.EnableOAuthOutlookRestartMessage, settings.EnableOAuthOutlookRestartMessage);
            CheckChangesForUserOrFallback(oid, Setting.EnableNewOAuthErrorMessage, settings.EnableNewOAuthErrorMessage);
            CheckChangesForUserOrFallback(oid, Setting.EnableLogTeamsRegistryHive, settings.EnableLogTeamsRegistryHive);
            CheckChangesForUserOrFallback(oid, Setting.DisableAriaTelemetry, settings.DisableAriaTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableJsonContractResolver, settings.EnableJsonContractResolver);
            CheckChangesForUserOrFallback(oid, Setting.EnableEmbeddedMeetingOptions, settings.EnableEmbeddedMeetingOptions);
            CheckChangesForUserOrFallback(oid, Setting.EnableDoNotPrintMapiProperty, settings.EnableDoNotPrintMapiProperty);
            CheckChangesForUserOrFallback(oid, Setting.EnableInspectorReleaseFix, settings.EnableInspectorReleaseFix);
            CheckChangesForUserOrFallback(oid, Setting.DisableDelegationCheckOnFOthersAppt, settings.DisableDelegationCheckOnFOthersAppt);
            CheckChangesForUserOrFallback(oid, Setting.BlockTeamsMeetingOnOccurence, settings.BlockTeamsMeetingOnOccurence);
            CheckChangesForUserOrFallback(oid, Setting.EnableAuthForEmbeddedMeetingOptions, settings.EnableAuthForEmbeddedMeetingOptions);
            CheckChangesForUserOrFallback(oid, Setting.EnableClientSideInviteeList, settings.EnableClientSideInviteeList);
            CheckChangesForUserOrFallback(oid, Setting.EnableThirdPartyProviderValidation, settings.EnableThirdPartyProviderValidation);
            CheckChangesForUserOrFallback(oid, Setting.MeetingOptionsDomainOverride, settings.MeetingOptionsDomainOverride);
            CheckChangesForUserOrFallback(oid, Setting.MeetingOptionsDebugQsps, settings.MeetingOptionsDebugQsps);
            CheckChangesForUserOrFallback(oid, Setting.MiddleTierAltAudienceUrl, settings.MiddleTierAltAudienceUrl);
            CheckChangesForUserOrFallback(oid, Setting.AuthZBaseUrl, settings.AuthZBaseUrl);
            CheckChangesForUserOrFallback(oid, Setting.AuthZPath, settings.AuthZPath);
            CheckChangesForUserOrFallback(oid, Setting.EnableTSAuthCookieForMeetingOptions, settings.EnableTSAuthCookieForMeetingOptions);
            CheckChangesForUserOrFallback(oid, Setting.MinStableTeamsAddinEMOVersion, settings.MinStableTeamsAddinEMOVersion);
            CheckChangesForUserOrFallback(oid, Setting.EnableEveryMeetingOnline, settings.EnableEveryMeetingOnline);
            CheckChangesForUserOrFallback(oid, Setting.EnableEMOCheckOnAppointmentItem, settings.EnableEMOCheckOnAppointmentItem);
            CheckChangesForUserOrFallback(oid, Setting.OutlookSettingDataRegSubKey, settings.OutlookSettingDataRegSubKey);
            CheckChangesForUserOrFallback(oid, Setting.OutlookSettingEMORegKey, settings.OutlookSettingEMORegKey);
            CheckChangesForUserOrFallback(oid, Setting.EnableAccountComparisonById, settings.EnableAccountComparisonById);
            CheckChangesForUserOrFallback(oid, Setting.DisableEMOOnAccountComparisonFailure, settings.DisableEMOOnAccountComparisonFailure);
            CheckChangesForUserOrFallback(oid, Setting.EmbeddedMeetingOptionsSkin, settings.EmbeddedMeetingOptionsSkin);
            CheckChangesForUserOrFallback(oid, Setting.EmbeddedMeetingOptionsAgent, settings.EmbeddedMeetingOptionsAgent);
            CheckChangesForUserOrFallback(oid, Setting.EnableResubscribeAppointmentSendEventsForUpgradeMeeting, settings.EnableResubscribeAppointmentSendEventsForUpgradeMeeting);
            CheckChangesForUserOrFallback(oid, Setting.EnableUseCurrentBuildRegistryKey, settings.EnableUseCurrentBuildRegistryKey);
            CheckChangesForUserOrFallback(oid, Setting.EnableEMOForDelegates, settings.EnableEMOForDelegates);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemoveEMOForSentItems, settings.EnableRemoveEMOForSentItems);
            CheckChangesForUserOrFallback(oid, Setting.EnableAppointmentToMeetingConversion, settings.EnableAppointmentToMeetingConversion);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemoveTeamsMeetingOnClearedBlob, settings.EnableRemoveTeamsMeetingOnClearedBlob);
            CheckChangesForUserOrFallback(oid, Setting.EnableEmbeddedMeetingOptionsUserAgent, settings.EnableEmbeddedMeetingOptionsUserAgent);
            CheckChangesForUserOrFallback(oid, Setting.EnableSendingCreateForOccurrenceOfNonTeamsSeries, settings.EnableSendingCreateForOccurrenceOfNonTeamsSeries);
            CheckChangesForUserOrFallback(oid, Setting.EnableClearAppointmentPropertiesOnDiscardedDraft, settings.EnableClearAppointmentPropertiesOnDiscardedDraft);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemoveTeamsMeetingOnClearedBlobForSentItems, settings.EnableRemoveTeamsMeetingOnClearedBlobForSentItems);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemovingTeamsMeetingOnCancelInvitation, settings.EnableRemovingTeamsMeetingOnCancelInvitation);
            CheckChangesForUserOrFallback(oid, Setting.DisableEMOOnDontHostOnlineClick, settings.DisableEMOOnDontHostOnlineClick);
            CheckChangesForUserOrFallback(oid, Setting.EnableBlockingWebBrowserShortcuts, settings.EnableBlockingWebBrowserShortcuts);
            CheckChangesForUserOrFallback(oid, Setting.EnableGetFullApplicationDirectoryPath, settings.EnableGetFullApplicationDirectoryPath);
            CheckChangesForUserOrFallback(oid, Setting.EnableStoringTeamsMeetingUrlOnOutlook, settings.EnableStoringTeamsMeetingUrlOnOutlook);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemovingTeamsMeetingUrlFromOutlook, settings.EnableRemovingTeamsMeetingUrlFromOutlook);
            CheckChangesForUserOrFallback(oid, Setting.EnableSupportForO365GroupCalendar, settings.EnableSupportForO365GroupCalendar);
            CheckChangesForUserOrFallback(oid, Setting.EnableSpeedyMeetings, settings.EnableSpeedyMeetings);
            CheckChangesForUserOrFallback(oid, Setting.OutlookShortenEventsRegKey, settings.OutlookShortenEventsRegKey);
            CheckChangesForUserOrFallback(oid, Setting.OutlookCalendarOptionRegPath, settings.OutlookCalendarOptionRegPath);
            CheckChangesForUserOrFallback(oid, Setting.OutlookPoliciesCalendarOptionRegPath, settings.OutlookPoliciesCalendarOptionRegPath);
            CheckChangesForUserOrFallback(oid, Setting.EndEarlyLongRegKey, settings.EndEarlyLongRegKey);
            CheckChangesForUserOrFallback(oid, Setting.EndEarlyShortRegKey, settings.EndEarlyShortRegKey);
            // Numeric values like these minute counts, and the delays and counts later in the
            // list, are passed on without any range check in this method.
            CheckChangesForUserOrFallback(oid, Setting.DefaultLongMeetingAdjustmentMinutes, settings.DefaultLongMeetingAdjustmentMinutes);
            CheckChangesForUserOrFallback(oid, Setting.DefaultShortMeetingAdjustmentMinutes, settings.DefaultShortMeetingAdjustmentMinutes);
            CheckChangesForUserOrFallback(oid, Setting.SpecificMeetingOptionsVersion, settings.SpecificMeetingOptionsVersion);
            CheckChangesForUserOrFallback(oid, Setting.EnableConversationIdTelemetryForRemoveMeetingBlob, settings.EnableConversationIdTelemetryForRemoveMeetingBlob);
            CheckChangesForUserOrFallback(oid, Setting.OutlookEMOMinVersion, settings.OutlookEMOMinVersion);
            CheckChangesForUserOrFallback(oid, Setting.EnableEMOMinOutlookVersionComparison, settings.EnableEMOMinOutlookVersionComparison);
            CheckChangesForUserOrFallback(oid, Setting.EnableCacheMeetingDupCheck, settings.EnableCacheMeetingDupCheck);
            CheckChangesForUserOrFallback(oid, Setting.EnableCacheDelegateMeetingThreadSafe, settings.EnableCacheDelegateMeetingThreadSafe);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetNowPrefetch, settings.EnableMeetNowPrefetch);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingOptionsRingFromTeams, settings.EnableMeetingOptionsRingFromTeams);
            CheckChangesForUserOrFallback(oid, Setting.EnableUpgradePlainMeeting, settings.EnableUpgradePlainMeeting);
            CheckChangesForUserOrFallback(oid, Setting.EnableUpgradeSplitMeeting, settings.EnableUpgradeSplitMeeting);
            CheckChangesForUserOrFallback(oid, Setting.EMOCheckIfAppointemntIsForAttendee, settings.EMOCheckIfAppointemntIsForAttendee);
            CheckChangesForUserOrFallback(oid, Setting.EnableWebview2MeetingOptions, settings.EnableWebview2MeetingOptions);
            CheckChangesForUserOrFallback(oid, Setting.EnableRefactoringMeetingOptions, settings.EnableRefactoringMeetingOptions);
            CheckChangesForUserOrFallback(oid, Setting.EnableInviteMaxCount, settings.EnableInviteMaxCount);
            CheckChangesForUserOrFallback(oid, Setting.MaxInviteeCount, settings.MaxInviteeCount);
            CheckChangesForUserOrFallback(oid, Setting.EnableEscapingUrlDuringValidation, settings.EnableEscapingUrlDuringValidation);
            CheckChangesForUserOrFallback(oid, Setting.EnableRestCalendarTelemetry, settings.EnableRestCalendarTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableAddDefaultProxyConfigOnAuthProxyFailure, settings.EnableAddDefaultProxyConfigOnAuthProxyFailure);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemoveTeamsMeetingButton, settings.EnableRemoveTeamsMeetingButton);
            CheckChangesForUserOrFallback(oid, Setting.EnableCheckForMoreThanADayEvent, settings.EnableCheckForMoreThanADayEvent);
            CheckChangesForUserOrFallback(oid, Setting.EnableCreationOriginTelemetry, settings.EnableCreationOriginTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableEMOFREOnCreate, settings.EnableEMOFREOnCreate);
            CheckChangesForUserOrFallback(oid, Setting.EnableSensitivityLabelErrorDetail, settings.EnableSensitivityLabelErrorDetail);
            CheckChangesForUserOrFallback(oid, Setting.EnableLogSensitivityLabel, settings.EnableLogSensitivityLabel);
            CheckChangesForUserOrFallback(oid, Setting.EnableEMOFREOnRemove, settings.EnableEMOFREOnRemove);
            CheckChangesForUserOrFallback(oid, Setting.EnableSendExternalUsersToMO, settings.EnableSendExternalUsersToMO);
            CheckChangesForUserOrFallback(oid, Setting.EnableSchedulerServiceHttpClientDisposedFix, settings.EnableSchedulerServiceHttpClientDisposedFix);
            CheckChangesForUserOrFallback(oid, Setting.EnableUseBodyFormatToDetermineBlobFormat, settings.EnableUseBodyFormatToDetermineBlobFormat);
            CheckChangesForUserOrFallback(oid, Setting.EnableRemoveTeamsMeetingOutsideOfSettings, settings.EnableRemoveTeamsMeetingOutsideOfSettings);
            // The primary and fallback OneAuth flags go out separately, so any combination of the
            // two in the file is passed on unchanged.
            CheckChangesForUserOrFallback(oid, Setting.EnableOneAuthRequestAuthenticator, settings.EnableOneAuthRequestAuthenticator);
            CheckChangesForUserOrFallback(oid, Setting.EnableFallbackOneAuthRequestAuthenticator, settings.EnableFallbackOneAuthRequestAuthenticator);
            CheckChangesForUserOrFallback(oid, Setting.EnableOneAuthSyncValidation, settings.EnableOneAuthSyncValidation);
            CheckChangesForUserOrFallback(oid, Setting.OneAuthAccountIdKey, settings.OneAuthAccountIdKey);
            CheckChangesForUserOrFallback(oid, Setting.NativeWamKey, settings.NativeWamKey);
            CheckChangesForUserOrFallback(oid, Setting.EnablePatchForMeetingDelete, settings.EnablePatchForMeetingDelete);
            CheckChangesForUserOrFallback(oid, Setting.EnableUseSafeDesktopConfigContainer, settings.EnableUseSafeDesktopConfigContainer);
            // A count of zero or a negative count is passed on as is; this method clamps nothing.
            CheckChangesForUserOrFallback(oid, Setting.UpdateMeetingRetryCounts, settings.UpdateMeetingRetryCounts);
            CheckChangesForUserOrFallback(oid, Setting.EnableTenantComparison, settings.EnableTenantComparison);
            CheckChangesForUserOrFallback(oid, Setting.AadInstance, settings.AadInstance);
            CheckChangesForUserOrFallback(oid, Setting.TenantIdMapExpirationDelay, settings.TenantIdMapExpirationDelay);
            CheckChangesForUserOrFallback(oid, Setting.SchedulerServiceRequestTimeout, settings.SchedulerServiceRequestTimeout);
            CheckChangesForUserOrFallback(oid, Setting.EnableValidateAuthDuringMeetingCreate, settings.EnableValidateAuthDuringMeetingCreate);
            CheckChangesForUserOrFallback(oid, Setting.SchedulingServicePatchDelay, settings.SchedulingServicePatchDelay);
            CheckChangesForUserOrFallback(oid, Setting.DefaultRecipientAddressToSmtpAddress, settings.DefaultRecipientAddressToSmtpAddress);
            CheckChangesForUserOrFallback(oid, Setting.EnableVariantSizeFix, settings.EnableVariantSizeFix);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingTemplates, settings.EnableMeetingTemplates);
            CheckChangesForUserOrFallback(oid, Setting.ArtifactsAudienceId, settings.ArtifactsAudienceId);
            CheckChangesForUserOrFallback(oid, Setting.ArtifactsBaseUrl, settings.ArtifactsBaseUrl);
            CheckChangesForUserOrFallback(oid, Setting.MeetingTemplatesDescriptionPath, settings.MeetingTemplatesDescriptionPath);
            CheckChangesForUserOrFallback(oid, Setting.MeetingTemplatesUpdateOptionsPath, settings.MeetingTemplatesUpdateOptionsPath);
            CheckChangesForUserOrFallback(oid, Setting.IncludeTenantTemplates, settings.IncludeTenantTemplates);
            CheckChangesForUserOrFallback(oid, Setting.EnableArtifactsEndpointFromAuthService, settings.EnableArtifactsEndpointFromAuthService);
            CheckChangesForUserOrFallback(oid, Setting.EnableDataBoundarySupport, settings.EnableDataBoundarySupport);
            CheckChangesForUserOrFallback(oid, Setting.TeamsDataBoundaryRequestRetryDelay, settings.TeamsDataBoundaryRequestRetryDelay);
            CheckChangesForUserOrFallback(oid, Setting.AriaCollectorUrlConfig, settings.AriaCollectorUrlConfig);
            CheckChangesForUserOrFallback(oid, Setting.EnableDataBoundaryRequestRetry, settings.EnableDataBoundaryRequestRetry);
            CheckChangesForUserOrFallback(oid, Setting.DisableEmoWhenTPMPComAddinPresent, settings.DisableEmoWhenTPMPComAddinPresent);
            CheckChangesForUserOrFallback(oid, Setting.KnownTPMPComAddList, settings.KnownTPMPComAddList);
            CheckChangesForUserOrFallback(oid, Setting.EnableLicenseCheckForTeamsPremium, settings.EnableLicenseCheckForTeamsPremium);
            // This global key is separate from EnableTLS2ByDefault earlier in the list, and the
            // two values are passed on independently.
            CheckChangesForUserOrFallback(oid, Setting.EnableTLS2ByDefaultGlobal, settings.EnableTLS2ByDefaultGlobal);
            CheckChangesForUserOrFallback(oid, Setting.EnableEduTemplates, settings.EnableEduTemplates);
            CheckChangesForUserOrFallback(oid, Setting.ByPassEnableEduTemplates, settings.ByPassEnableEduTemplates);
            CheckChangesForUserOrFallback(oid, Setting.ValidEduCategoryList, settings.ValidEduCategoryList);
            CheckChangesForUserOrFallback(oid, Setting.EnableProtectedMeeting, settings.EnableProtectedMeeting);
            CheckChangesForUserOrFallback(oid, Setting.EnableWebinar, settings.EnableWebinar);
            CheckChangesForUserOrFallback(oid, Setting.EnableTownHall, settings.EnableTownHall);
            CheckChangesForUserOrFallback(oid, Setting.EnableVirtualAppointment, settings.EnableVirtualAppointment);
            // Key and property names differ here, since the property ends in Ribbon; this line
            // alone ties them together.
            CheckChangesForUserOrFallback(oid, Setting.EnableB2CTemplatesInInspector, settings.EnableB2CTemplatesInInspectorRibbon);
            CheckChangesForUserOrFallback(oid, Setting.FilteredTemplateIdList, settings.FilteredTemplateIdList);
            CheckChangesForUserOrFallback(oid, Setting.EnableOnlyUpdateSkypeTeamsPropertiesOnCreate, settings.EnableOnlyUpdateSkypeTeamsPropertiesOnCreate);
            CheckChangesForUserOrFallback(oid, Setting.EnableEmblemSupport, settings.EnableEmblemSupport);
            CheckChangesForUserOrFallback(oid, Setting.AddClientCacheHeaderForGetTemplatesCall, settings.AddClientCacheHeaderForGetTemplatesCall);
            CheckChangesForUserOrFallback(oid, Setting.EnableMTMA, settings.EnableMTMA);
            CheckChangesForUserOrFallback(oid, Setting.T2ClientSignInURL, settings.T2ClientSignInURL);
            CheckChangesForUserOrFallback(oid, Setting.MeetingTemplatesCacheExpirationDelay, settings.MeetingTemplatesCacheExpirationDelay);
            CheckChangesForUserOrFallback(oid, Setting.MeetingTemplatesCacheName, settings.MeetingTemplatesCacheName);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingTemplatesCaching, settings.EnableMeetingTemplatesCaching);
            CheckChangesForUserOrFallback(oid, Setting.EnableAllowPrivateMeetingSchedulingPolicy, settings.EnableAllowPrivateMeetingSchedulingPolicy);
            CheckChangesForUserOrFallback(oid, Setting.EnableActiveTeamsFlavorChangedEvent, settings.EnableActiveTeamsFlavorChangedEvent);
            CheckChangesForUserOrFallback(oid, Setting.DeepLinkUrlProtocolVersion, settings.DeepLinkUrlProtocolVersion);
            CheckChangesForUserOrFallback(oid, Setting.EnableRegisteringDeepLinkUrlProtocolVersion, settings.EnableRegisteringDeepLinkUrlProtocolVersion);
            // This value is passed on in the same pass as the others, and this method logs
            // nothing, so the value does not change how this method treats oid.
            CheckChangesForUserOrFallback(oid, Setting.CanLogUserOid, settings.CanLogUserOid);
            CheckChangesForUserOrFallback(oid, Setting.EnablePolicyBasedSpeedyMeeting, settings.EnablePolicyBasedSpeedyMeeting);
            CheckChangesForUserOrFallback(oid, Setting.EnableMeetingOptionsDropdownForDelegateMeetings, settings.EnableMeetingOptionsDropdownForDelegateMeetings);
            CheckChangesForUserOrFallback(oid, Setting.EnableWebView2SetUserAgentAPI, settings.EnableWebView2SetUserAgentAPI);
            CheckChangesForUserOrFallback(oid, Setting.EnableRetryMSOAriaInitialization, settings.EnableRetryMSOAriaInitialization);
            CheckChangesForUserOrFallback(oid, Setting.RetryMSOInitializationDelayMs, settings.RetryMSOInitializationDelayMs);
            CheckChangesForUserOrFallback(oid, Setting.EnableMultiCloudSupport, settings.EnableMultiCloudSupport);
            CheckChangesForUserOrFallback(oid, Setting.TMADisableCheckTimeDelayInMs, settings.TMADisableCheckTimeDelayInMs);
            CheckChangesForUserOrFallback(oid, Setting.EnableTMADisableEventLogCheck, settings.EnableTMADisableEventLogCheck);
            CheckChangesForUserOrFallback(oid, Setting.EnableFixForEMOFlagNotHonored, settings.EnableFixForEMOFlagNotHonored);
            CheckChangesForUserOrFallback(oid, Setting.EnableDelegateMeetingRetryErasingICalUidFix, settings.EnableDelegateMeetingRetryErasingICalUidFix);
            CheckChangesForUserOrFallback(oid, Setting.EnableTimeTrackingForOperation, settings.EnableTimeTrackingForOperation);
            CheckChangesForUserOrFallback(oid, Setting.EnableOneAuthVerboseLogging, settings.EnableOneAuthVerboseLogging);
            CheckChangesForUserOrFallback(oid, Setting.EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable, settings.EnableSetSkypeTeamsMeetingPropertiesWhenNotAvailable);
            CheckChangesForUserOrFallback(oid, Setting.AddMeetingTemplatesErrorTelemetry, settings.AddMeetingTemplatesErrorTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableOneAuthPiiLogging, settings.EnableOneAuthPiiLogging);
            CheckChangesForUserOrFallback(oid, Setting.LogDeeplinkProtocolSetup, settings.LogDeeplinkProtocolSetup);
            CheckChangesForUserOrFallback(oid, Setting.DisableEMOForDelegateFix, settings.DisableEMOForDelegateFix);
            CheckChangesForUserOrFallback(oid, Setting.EnableDiscoverAccountsOnStartup, settings.EnableDiscoverAccountsOnStartup);
            CheckChangesForUserOrFallback(oid, Setting.EnableDiscoverAccountOnReadAccountById, settings.EnableDiscoverAccountOnReadAccountById);
            CheckChangesForUserOrFallback(oid, Setting.EnableNewMeetingAsync, settings.EnableNewMeetingAsync);
            CheckChangesForUserOrFallback(oid, Setting.EnableLocalCachingWithinAppointmentItemModel, settings.EnableLocalCachingWithinAppointmentItemModel);
            CheckChangesForUserOrFallback(oid, Setting.EnablePerformantOpenEventHandler, settings.EnablePerformantOpenEventHandler);
            CheckChangesForUserOrFallback(oid, Setting.EnableCachedAppointmentItemModel, settings.EnableCachedAppointmentItemModel);
            CheckChangesForUserOrFallback(oid, Setting.EnableExplorerModelForCreateAppointment, settings.EnableExplorerModelForCreateAppointment);
            CheckChangesForUserOrFallback(oid, Setting.EnableExplorerModel, settings.EnableExplorerModel);
            CheckChangesForUserOrFallback(oid, Setting.EnableComWrapperCreateValidation, settings.EnableComWrapperCreateValidation);
            CheckChangesForUserOrFallback(oid, Setting.EnableGetTotalMemoryTelemetry, settings.EnableGetTotalMemoryTelemetry);
            CheckChangesForUserOrFallback(oid, Setting.EnableOnlyCallDisplayWhenNoRegisteredInspector, settings.EnableOnlyCallDisplayWhenNoRegisteredInspector);
            CheckChangesForUserOrFallback(oid, Setting.EnableRecipientModel, settings.EnableRecipientModel);
            CheckChangesForUserOrFallback(oid, Setting.EnableNotSendingInvalidEmail, settings.EnableNotSendingInvalidEmail);
            CheckChangesForUserOrFallback(oid, Setting.EnableNotPassingICalUidIfNull, settings.EnableNotPassingICalUidIfNull);
            CheckChangesForUserOrFallback(oid, Setting.EnableApplicationModel, settings.EnableApplicationModel);
            CheckChangesForUserOrFallback(oid, Setting.EnableResizeOnNavigationComplete, settings.EnableResizeOnNavigationComplete);
            CheckChangesForUserOrFallback(oid, Setting.EnableInspectorModel, settings.EnableInspectorModel);
            CheckChangesForUserOrFallback(oid, Setting.EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting, settings.EnableSetSkypeTeamsPropertiesOnCreateOnlyForChannelMeeting);
            CheckChangesForUserOrFallback(oid, Setting.EnableGetStringPropertyComExceptionsAsVerbose, settings.EnableGetStringPropertyComExceptionsAsVerbose);
            CheckChangesForUserOrFallback(oid, Setting.EnablePerformantSendEventHandler, settings.EnablePerformantSendEventHandler);
            CheckChangesForUserOrFallback(oid, Setting.EnableStopEventViewerReadWhenErrors, settings.EnableStopEventViewerReadWhenErrors);
            CheckChangesForUserOrFallback(oid, Setting.EnableDeepLinkServiceToCheckTeamsInstallation, settings.EnableDeepLinkServiceToCheckTeamsInstallation);
            CheckChangesForUserOrFallback(oid, Setting.EnableCacheSerializationOnWrite, settings.EnableCacheSerializationOnWrite);
            CheckChangesForUserOrFallback(oid, Setting.EnableNativeBatchedUpdateForMAPIProperties, settings.EnableNativeBatchedUpdateForMAPIProperties);
            CheckChangesForUserOrFallback(oid, Setting.EnableAuthZOneRequestPerUserFix, settings.EnableAuthZOneRequestPerUserFix);
            CheckChangesForUserOrFallback(oid, Setting.ShouldCaptureTSAuthTokenDetails, settings.ShouldCaptureTSAuthTokenDetails);
            // Each call stands alone, so position in the list only sets the order in which
            // CheckChangesForUserOrFallback receives the keys.
            CheckChangesForUserOrFallback(oid, Setting.DisableMeetingCreationFromMeetingModelConstructor, settings.DisableMeetingCreationFromMeetingModelConstructor);
        }
    }
}
