/*
 * Exposes one account's calendar settings by reading and writing them through an account settings
 * service, and gets the account's email address from a separate service.
 * NeedsImportFromLocalAccount and LastSyncDateTimeUTC go to the store on every get and set. The
 * eight boolean flags are read once, on first access, and then kept in nullable fields for the
 * life of the instance. A flag changed in the store after that first read is not seen by an
 * existing instance.
 */
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core
{
    public class CalendarAccountSettings : ICalendarAccountSettings
    {
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IAccountEmailAddressService accountEmailAddressService;

        /// <summary>
        /// These fields are lazy caches: null means the flag has not been read yet, and the first
        /// read fills the field through ??=. No property on this class writes these flags back, so
        /// the cached value stays fixed.
        /// </summary>
        private bool? syncRootlessEventsSeparately;
        private bool? overlappingOccurrencesForbidden;
        private bool? proposeNewTimeConvertRecurrenceIdToZonedTime;
        private bool? proposeNewTimeCanToggleAllDayProperty;
        private bool? canAddToCalendarFromInbox;
        private bool? showEventUpdatedInfoMessage;
        private bool? recurrenceChildrenHasSameRemoteIdAsRoot;
        private bool? forwardEventAddMailHeader;

        public CalendarAccountSettings(IAccountSettingsService accountSettingsService, IAccountEmailAddressService accountEmailAddressService)
        {
            this.accountSettingsService = accountSettingsService;
            this.accountEmailAddressService = accountEmailAddressService;
        }
        
        /// <inheritdoc />
        public bool NeedsImportFromLocalAccount  
        { 
            // This is not cached, so it sees writes made straight through the settings service.
            // CalendarSynchronizator makes such writes when it clears this flag after a migration
            // attempt.
            get => accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount);
            set => accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount, value);
        }
        
        /// <inheritdoc />
        public DateTime LastSyncDateTimeUTC 
        { 
            // CalendarSynchronizator treats the definition's default value as "never synced" and
            // stores DateTime.UtcNow here after each completed pass.
            get => accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC);
            set => accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.LastSyncDateTimeUTC, value);
        }
        
        /// <inheritdoc />
        public string GetCurrentAccountEmailAddress()
        {
            return accountEmailAddressService.GetCurrentAccountEmailAddress();
        }
        
        /// <inheritdoc />
        public bool SyncRootlessEventsSeparately => (syncRootlessEventsSeparately ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.SyncRootlessEventsSeparately));
        
        /// <inheritdoc />
        public bool OverlappingOccurrencesForbidden => (overlappingOccurrencesForbidden ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.OverlappingOccurrencesForbidden));

        /// <inheritdoc />
        public bool ProposeNewTimeConvertRecurrenceIdToZonedTime => (proposeNewTimeConvertRecurrenceIdToZonedTime ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.ProposeNewTimeConvertRecurrenceIdToZonedTime));

        /// <inheritdoc />
        public bool ProposeNewTimeCanToggleAllDayProperty => (proposeNewTimeCanToggleAllDayProperty ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.ProposeNewTimeCanToggleAllDayProperty));

        /// <inheritdoc />
        public bool CanAddToCalendarFromInbox => (canAddToCalendarFromInbox ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.CanAddToCalendarFromInbox));

        /// <inheritdoc />
        public bool ShowEventUpdatedInfoMessage => (showEventUpdatedInfoMessage ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.ShowEventUpdatedInfoMessage));

        /// <inheritdoc />
        public bool RecurrenceChildrenHasSameRemoteIdAsRoot => (recurrenceChildrenHasSameRemoteIdAsRoot ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.RecurrenceChildrenHasSameRemoteIdAsRoot));

        /// <inheritdoc />
        public bool ForwardEventAddMailHeader => (forwardEventAddMailHeader ??= accountSettingsService.GetValue(CalendarAccountSettingsDefinitions.ForwardEventAddMailHeader));
    }
}
