using OfficeSuite.Storage.Data;

namespace OfficeSuite.Storage.Interfaces
{
    /// <summary>
    /// Covariant in T, so a factory of a derived context can be used where a factory of its base is
    /// expected.
    /// </summary>
    public interface IDbContextFactory<out T>
    {
        /// <summary>
        /// Create database context using predefined database connection parameters (same as Create without parameters)
        /// </summary>
        T Create(DbContextOptions dbContextOptions);

        /// <summary>
        /// Create database context using custom  database connection parameters
        /// </summary>
        T Create(DbConnectionParams connParams = default, DbContextOptions dbContextOptions = default);

        /// <summary>
        /// Create database context using ReadOnly SQLite database connection
        /// </summary>
        T CreateReadOnly(DbConnectionParams connParams = default, DbContextOptions dbContextOptions = default);
    }
}
