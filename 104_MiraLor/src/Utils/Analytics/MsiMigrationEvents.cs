/*
 * Event names for offering, declining and starting the MSI migration cleanup.
 */
namespace MiraLor.Utils.Analytics
{
    public static class MsiMigrationEvents
    {
        public const string migration_cleanup_offer = "migration_cleanup_offer";
        public const string migration_cleanup_decline = "migration_cleanup_decline";
        public const string migration_cleanup_start = "migration_cleanup_start";
    }
}
