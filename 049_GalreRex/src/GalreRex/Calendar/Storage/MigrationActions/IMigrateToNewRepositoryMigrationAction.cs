using GalreRex.Calendar.Storage.Persistance;

namespace GalreRex.Calendar.Storage.MigrationActions
{
    /// <summary>
    /// Migration step that works on the given calendar account database context.
    /// </summary>
    public interface IMigrateToNewRepositoryMigrationAction
    {
        void Execute(ICalendarAccountDbContext contactsAccountDbContext);
    }
}
