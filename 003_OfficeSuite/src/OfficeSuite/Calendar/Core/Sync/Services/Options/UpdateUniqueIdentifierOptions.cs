/*
 * Carries the replacement unique identifier and whether to set the sync flag.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.Options
{
    public class UpdateUniqueIdentifierOptions
    {
        public string NewUniqueIdentifier { get; set; }

        public bool SetSyncFlag { get; set; }
    }
}
