

/*
 * Carries three init-only values for a transaction notification: event type, Commited and
 * IsNested.
 */
namespace OfficeSuite.Organizer.Data
{
    public struct TransactionNotificationEventArgs
    {
        public TransactionNotificationEventType TransactionNotificationEventType { get; init; }
        public bool Commited { get; init; }
        public bool IsNested { get; init; }
    }
}
