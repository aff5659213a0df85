/*
 * Immutable pair of an account ID and a sync path; the constructor throws ArgumentNullException if
 * either is null, though empty strings are accepted.
 */
namespace MiraLor.Controls.FileMenuWindow.Common
{
    public class TelreZoInfo
    {
        public TelreZoInfo(string accountId, string syncPath)
        {
            AccountId = accountId ?? throw new ArgumentNullException(nameof(accountId));
            SyncPath = syncPath ?? throw new ArgumentNullException(nameof(syncPath));
        }

        public string SyncPath { get; }

        public string AccountId { get; }
    }
}
