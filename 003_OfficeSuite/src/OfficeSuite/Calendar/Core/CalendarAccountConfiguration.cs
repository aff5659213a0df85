/*
 * Holds the settings for one calendar account and works out behavior flags from
 * CalendarAccountType. Exchange and ActivesyncEmail accounts get one answer for each flag, and
 * every other type gets the opposite answer.
 */
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Calendar.Core;

public class CalendarAccountConfiguration : IAccountConfiguration
{
	/// <summary>
	/// Always returns Calendar, whatever CalendarAccountType is set to.
	/// </summary>
	public AccountType AccountType => AccountType.Calendar;
	public CalendarAccountType CalendarAccountType { get; set; }

	public string Name { get; set; }
	public string Username { get; set; }
	public string Password { get; set; }

	public string DisplayName { get; set; }
	public string CalendarServerAddress { get; set; }

    public bool CalendarServersSupportsFolderCreation { get; set; }
	
	public bool NeedsImportFromLocalAccount { get; set; }
	
	public bool NoCredentials { get; set; }
	
    /// <summary>
    /// Each flag below is worked out again on every read, so changing CalendarAccountType at any
    /// time switches all of them at once.
    /// </summary>
    public bool ProcessMailInvitations => CalendarAccountType is not (CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail);
    public bool SyncRootlessEventsSeparately => CalendarAccountType is CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail;
    public bool OverridenOccurrencesRestrictedWithinNeighborOccurrences => CalendarAccountType is CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail;
    public bool ProposeNewTimeConvertRecurrenceIdToZonedTime => CalendarAccountType is CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail;
    public bool ProposeNewTimeCanToggleAllDayProperty => CalendarAccountType is not (CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail);

	public bool CanAddToCalendarFromInbox => CalendarAccountType is not (CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail);
	
    public bool ShowEventUpdatedInfoMessage => CalendarAccountType is not (CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail);

    public bool RecurrenceChildrenHasSameRemoteIdAsRoot => CalendarAccountType is not (CalendarAccountType.Exchange or CalendarAccountType.ActivesyncEmail);

    /// <summary>
    /// Unlike the flags above, this one is true for Exchange alone, so an ActivesyncEmail account
    /// gets false.
    /// </summary>
    public bool ForwardEventAddMailHeader => CalendarAccountType == CalendarAccountType.Exchange;
}
