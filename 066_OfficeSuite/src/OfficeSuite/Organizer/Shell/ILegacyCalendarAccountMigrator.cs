/*
 * Declares migrations from a mail-only account to mail plus local calendar, and from the legacy
 * local calendar account.
 */
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.Shell
{
	public interface ILegacyCalendarAccountMigrator
	{
		bool TryMigrateLegacyMailAccount(IOrganizerAccount organizerAccount);

		bool TryMigrateLegacyCalendarAccount(System.Collections.Generic.IEnumerable<IOrganizerAccount> accounts, out OfficeSuite.Calendar.Core.ICalendarAccount legacyLocalAccount);
	}
}
