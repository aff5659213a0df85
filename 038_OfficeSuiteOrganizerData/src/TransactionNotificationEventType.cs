namespace OfficeSuite.Organizer.Data;

public enum TransactionNotificationEventType
{
	Commit,
	Rollback,
	Disposing,
	BeforeReleaseWriteLock,
	AfterReleaseWriteLock
}
