namespace OfficeSuite.Organizer.Storage
{
    /// <summary>
    /// Execute is meant only for results where CanExecute returned true, and it handles one
    /// migration at a time.
    /// </summary>
    public interface IMigrationActionHandler
    {
        /// <summary>
        /// Determines whether this handler can execute the specified migration result.
        /// </summary>
        /// <param name="migrationResult">The migration result to check</param>
        /// <returns>True if this handler should process the migration result</returns>
        public bool CanExecute(MigrationResult migrationResult);

        /// <summary>
        /// Executes the action for a single migration.
        /// </summary>
        /// <param name="migrationResult">The migration result to process</param>
        public void Execute(MigrationResult migrationResult);
    }
}
