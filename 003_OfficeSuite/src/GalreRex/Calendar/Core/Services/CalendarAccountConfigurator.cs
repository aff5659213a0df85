/*
 * Marks the current account as a calendar account and copies a calendar configuration into the
 * account settings service, then stores the login through the calendar credentials service.
 * Configure writes the account type first, then every calendar setting, then the credentials. The
 * credentials step reads the access token back from the same settings service, so that step relies
 * on whatever the settings already hold.
 */
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Services;

public class CalendarAccountConfigurator : IAccountConfigurator
{
    private readonly ICalendarAccountCredentials accountCredentials;
    private readonly IAccountSettingsService accountSettingsService;

    public CalendarAccountConfigurator(IAccountSettingsService accountSettingsService, ICalendarAccountCredentials accountCredentials)
    {
        this.accountCredentials = accountCredentials;
        this.accountSettingsService = accountSettingsService;
    }

    public bool Configure(IAccountConfiguration configuration)
    {
        var calendarAccountConfiguration = configuration as CalendarAccountConfiguration;

        // ORing the flag into the stored value keeps any type flags already set. Running Configure
        // twice leaves the value unchanged.
        var accountType = accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);
        accountType |= AccountType.Calendar;
        accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, accountType);

        // A missing configuration or a null name or display name is stored as an empty string
        // rather than null.
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarName, calendarAccountConfiguration?.Name ?? string.Empty);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarDisplayName, calendarAccountConfiguration?.DisplayName ?? string.Empty);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarAccountType, calendarAccountConfiguration.CalendarAccountType);

        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarServerAddress, calendarAccountConfiguration.CalendarServerAddress);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CalendarServersSupportsFolderManipulation, calendarAccountConfiguration.CalendarServersSupportsFolderCreation);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.NeedsImportFromLocalAccount, calendarAccountConfiguration.NeedsImportFromLocalAccount);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.ProcessMailInvitations, calendarAccountConfiguration.ProcessMailInvitations);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.SyncRootlessEventsSeparately, calendarAccountConfiguration.SyncRootlessEventsSeparately);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.OverlappingOccurrencesForbidden, calendarAccountConfiguration.OverridenOccurrencesRestrictedWithinNeighborOccurrences);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.ProposeNewTimeConvertRecurrenceIdToZonedTime, calendarAccountConfiguration.ProposeNewTimeConvertRecurrenceIdToZonedTime);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.ProposeNewTimeCanToggleAllDayProperty, calendarAccountConfiguration.ProposeNewTimeCanToggleAllDayProperty);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.CanAddToCalendarFromInbox, calendarAccountConfiguration.CanAddToCalendarFromInbox);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.ShowEventUpdatedInfoMessage, calendarAccountConfiguration.ShowEventUpdatedInfoMessage);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.RecurrenceChildrenHasSameRemoteIdAsRoot, calendarAccountConfiguration.RecurrenceChildrenHasSameRemoteIdAsRoot);
        accountSettingsService.SetValue(CalendarAccountSettingsDefinitions.ForwardEventAddMailHeader, calendarAccountConfiguration.ForwardEventAddMailHeader);

        // The access token is read from settings that Configure itself does not write, so its
        // value comes from earlier account setup.
        var hasAccessToken = !string.IsNullOrEmpty(accountSettingsService.GetValue<string>(AccountSettingsDefinitions.AccessToken));

        // When NoCredentials is set, SaveCredentials is never called and the stored credentials
        // are left as they are.
        if (!calendarAccountConfiguration.NoCredentials)
        {
            var login = calendarAccountConfiguration?.Username ?? string.Empty;
            // The conditional binds looser than ??, so with a stored access token the password is
            // always empty. Without a token, a null password becomes an empty string.
            var password = hasAccessToken ? string.Empty : calendarAccountConfiguration?.Password ?? string.Empty;
            accountCredentials.SaveCredentials(login, password);
        }

        // Configure returns true on every path that finishes. Failures reach the caller only as
        // exceptions from the settings or credentials services.
        return true;
    }
}
