/*
 * Implements the database cleaner with empty methods, so calling either cleanup step has no
 * effect.
 */
using OfficeSuite.Mail.Storage;

namespace OfficeSuite.Mail.Core
{
	internal class NullDatabaseCleaner : IDatabaseCleaner
	{
		public void CleanupMessageParts()
		{
		}

		public void CleanupTempFolder()
		{
		}
	}
}
