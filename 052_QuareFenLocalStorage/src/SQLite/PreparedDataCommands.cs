/*
 * Builds and owns the SQL commands used against the Category and KeyValueStore tables and hands
 * each out by DataCommandType through IPreparedDataCommandProvider. Every entry in the table is
 * wrapped in a Lazy, so a command is created and prepared through DataStorage.CreateCommand only
 * the first time GetDataCommand asks for it, and that same instance is returned afterwards.
 * Creation runs under syncRoot together with a disposed check, so once Dispose has set the flag no
 * new command can be built. Dispose collects just the commands that were actually created and
 * releases them after leaving the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuareFen.LocalStorage.SQLite
{
    /// <summary>
    /// Handles the lifetime of all prepared commands used by the <see cref="DataStorage"/>
    /// </summary>
    sealed class PreparedDataCommands :
        IPreparedDataCommandProvider,
        IDisposable
    {
        public const int BatchLoadCount = 20;
        /// <summary>
        /// Commands are created on demand with <see cref="Lazy{T}"/>.
        /// </summary>
        private Dictionary<DataCommandType, Lazy<DataCommand>> dataCommands;

        /// <summary>
        /// Only registers the factories; no SQL is compiled here, so construction does not touch
        /// the connection. The dataStorage field can be assigned after the table is built because
        /// the lambdas read it only when a command is first requested.
        /// </summary>
        public PreparedDataCommands(DataStorage dataStorage)
        {
            dataCommands = new Dictionary<DataCommandType, Lazy<DataCommand>>()
            {
                { DataCommandType.ReadIdCategoryIdAndNameWithIdGreaterThan,                     CreateLazyDataCommand(CreateReadIdCategoryIdAndNameWithIdGreaterThanCommand) },
                { DataCommandType.ReadIdAndVersionIdHavingVersionIdGreaterThan,                 CreateLazyDataCommand(CreateReadIdAndVersionIdHavingVersionIdGreaterThanCommand) },
                { DataCommandType.ReadKeyValuesWithVersionIdGreaterThan,                        CreateLazyDataCommand(CreateReadKeyValuesWithVersionIdGreaterThanCommand) },
                { DataCommandType.TryReadValueAndVersionIdById,                                 CreateLazyDataCommand(CreateReadValueAndVersionIdByIdCommand) },
                { DataCommandType.TryReadManyValueAndVersionIdByIds,                            CreateLazyDataCommand(CreateTryReadManyValueAndVersionIdByIdsCommand) },
                { DataCommandType.ReadAll,                                                      CreateLazyDataCommand(CreateReadAllCommand) },
                { DataCommandType.ExistsByIdAndVersionId,                                       CreateLazyDataCommand(CreateExistsByIdAndVersionIdCommand) },
                { DataCommandType.UpdateValueByIdConcurrenceControlOptimistic,                  CreateLazyDataCommand(CreateUpdateValueByIdConcurrenceControlOptimisticCommand) },
                { DataCommandType.UpdateValueByIdWithNullValueConcurrenceControlOptimistic,     CreateLazyDataCommand(CreateUpdateValueByIdWithNullValueConcurrenceControlOptimisticCommand) },
                { DataCommandType.UpdateValueByKeyConcurrencyControlNone,                       CreateLazyDataCommand(CreateUpdateValueByKeyConcurrencyControlNoneCommand) },
                { DataCommandType.UpdateValueByKeyWithNullValueConcurrencyControlNone,          CreateLazyDataCommand(CreateUpdateValueByKeyWithNullValueConcurrencyControlNoneCommand) },
                { DataCommandType.ReadIdByKey,                                                  CreateLazyDataCommand(CreateReadIdByKeyCommand) },
                { DataCommandType.UpdateValueByIdConcurrencyControlNone,                        CreateLazyDataCommand(CreateUpdateValueByIdConcurrencyControlNoneCommand) },
                { DataCommandType.UpdateValueByIdWithNullValueConcurrencyControlNone,           CreateLazyDataCommand(CreateUpdateValueByIdWithNullValueConcurrencyControlNoneCommand) },
                { DataCommandType.RemoveKeyValueByIdConcurrenceControlOptimistic,               CreateLazyDataCommand(CreateRemoveKeyByIdConcurrenceControlOptimisticCommand) },
                { DataCommandType.RemoveKeyValueByKeyConcurrenceControlNone,                    CreateLazyDataCommand(CreateRemoveKeyValueByKeyConcurrenceControlNoneCommand) },
                { DataCommandType.RemoveKeyValueByIdConcurrenceControlNone,                     CreateLazyDataCommand(CreateRemoveIdConcurrenceControlNoneCommand) },
                { DataCommandType.InsertOrReviveDeletedByKey,                                   CreateLazyDataCommand(CreateInsertOrReviveDeletedByKeyCommand) },
                { DataCommandType.ReadIsDeletedAndVersionId,                                    CreateLazyDataCommand(CreateReadIsDeletedAndVersionIdCommand) },
                { DataCommandType.ReadCategoriesWithIdGreaterThan,                              CreateLazyDataCommand(CreateReadCategoriesWithIdGreaterThanCommand) },
                { DataCommandType.InsertCategory,                                               CreateLazyDataCommand(CreateInsertCategoryCommand) },
            };
            this.dataStorage = dataStorage;
        }

        /// <summary>
        /// Routes the first Value access through the lock and the disposed check. With Lazy's
        /// default thread-safety mode, a factory that throws (for example because the provider is
        /// already disposed) has its exception cached, and that exception is rethrown on every
        /// later access for the same command type.
        /// </summary>
        private Lazy<DataCommand> CreateLazyDataCommand(Func<DataCommand> action)
            => new Lazy<DataCommand>(() => FactoryMethodWithLockAndDisposedCheck(action));

        private readonly DataStorage dataStorage;
        private bool isDisposed = false;
        private object syncRoot = new object();

        /// <summary>
        /// Creation holds syncRoot, the same lock Dispose takes to set isDisposed, so a factory
        /// that starts after Dispose has set the flag throws ObjectDisposedException instead of
        /// building a command.
        /// </summary>
        private DataCommand FactoryMethodWithLockAndDisposedCheck(Func<DataCommand> action)
        {
            lock(syncRoot)
            {
                CheckDisposed();
                return action();
            }
        }

        #region Category
        /// <summary>
        /// Get-or-create by name in one round trip: the INSERT adds a row only when no Category has
        /// that name, and the following SELECT returns the Id either way, so a repeated name yields
        /// the existing Id rather than a duplicate row.
        /// </summary>
        private DataCommand CreateInsertCategoryCommand()
            => dataStorage.CreateCommand($"INSERT INTO [Category] ([Name]) SELECT @0 WHERE NOT EXISTS(SELECT [Id] FROM [Category] WHERE [Name]={SQLiteDataCommand.GetParameterName(0)});SELECT [Id] FROM [Category] WHERE [Name]={SQLiteDataCommand.GetParameterName(0)};", 1, true);

        /// <summary>
        /// Incremental category load: passing the highest Id already known returns only rows with a
        /// larger Id, e.g. 5 returns Ids 6 and up.
        /// </summary>
        private DataCommand CreateReadCategoriesWithIdGreaterThanCommand()
        {
            return dataStorage.CreateCommand(
                $"SELECT [Id],[Name] FROM [Category] WHERE [Id]>{SQLiteDataCommand.GetParameterName(0)};", 1, true);
        }
        #endregion

        #region KeyValueStore
        /// <summary>
        /// Returns Id and VersionId for every row whose VersionId exceeds the given checkpoint;
        /// deleted rows are included because IsDeleted is not filtered.
        /// </summary>
        private DataCommand CreateReadIdAndVersionIdHavingVersionIdGreaterThanCommand()
        {
            return dataStorage.CreateCommand(
                $"SELECT [Id],[VersionId] FROM [KeyValueStore] WHERE [VersionId]>{SQLiteDataCommand.GetParameterName(0)};",
                1, true);
        }

        /// <summary>
        /// Uses the same VersionId filter but also returns Value and IsDeleted, so changed values
        /// and removals both come back in one pass.
        /// </summary>
        private DataCommand CreateReadKeyValuesWithVersionIdGreaterThanCommand()
        {
            return dataStorage.CreateCommand(
                $"SELECT [Id],[Value],[VersionId],[IsDeleted] FROM [KeyValueStore] WHERE [VersionId]>{SQLiteDataCommand.GetParameterName(0)};",
                1, true);
        }

        /// <summary>
        /// Loads key names with their category, paged by Id like the category read, so only keys
        /// with an Id above the last one seen are returned.
        /// </summary>
        private DataCommand CreateReadIdCategoryIdAndNameWithIdGreaterThanCommand()
        {
            return dataStorage.CreateCommand($"SELECT [Id],[CategoryId],[Name] FROM [KeyValueStore] WHERE [Id] > {SQLiteDataCommand.GetParameterName(0)};", 1, true);
        }

        /// <summary>
        /// Single-row lookup by Id that also returns rows with IsDeleted set (whose Value the
        /// remove commands cleared), leaving the flag for the caller to interpret; an unknown Id
        /// yields no row.
        /// </summary>
        private DataCommand CreateReadValueAndVersionIdByIdCommand()
        {
            return dataStorage.CreateCommand($"SELECT [Value],[VersionId],[IsDeleted] FROM [KeyValueStore] WHERE [Id]={SQLiteDataCommand.GetParameterName(0)};", 1, true);
        }

        private DataCommand CreateTryReadManyValueAndVersionIdByIdsCommand()
        {
            StringBuilder paramNames = new StringBuilder();
            int paramCount = PreparedDataCommands.BatchLoadCount;

            for (int i = 0; i < paramCount; i++)
            {
                paramNames.Append(SQLiteDataCommand.GetParameterName(i));

                if (i < (paramCount - 1))
                    paramNames.Append(',');
            }
            
            return dataStorage.CreateCommand($"SELECT [Id],[Value],[VersionId],[IsDeleted] FROM [KeyValueStore] WHERE [Id] IN ({paramNames});", paramCount, true);
        }

        /// <summary>
        /// Unlike the other version-filtered reads, this one excludes deleted rows and includes
        /// Name.
        /// </summary>
        private DataCommand CreateReadAllCommand()
        {
            return dataStorage.CreateCommand(
            $"SELECT [Id],[Name],[Value],[VersionId] FROM [KeyValueStore] WHERE [VersionId] > {SQLiteDataCommand.GetParameterName(0)} AND [IsDeleted] = 0;", 1, true);
        }

        /// <summary>
        /// Yields 1 only if the row exists, is not deleted and still has exactly the given
        /// VersionId; an empty result means the version moved on or the key was removed.
        /// </summary>
        private DataCommand CreateExistsByIdAndVersionIdCommand()
        {
            return dataStorage.CreateCommand($"SELECT 1 FROM [KeyValueStore] WHERE [Id]={SQLiteDataCommand.GetParameterName(0)} AND [VersionId]={SQLiteDataCommand.GetParameterName(1)} AND [IsDeleted]=0;", 2, true);
        }

        private DataCommand CreateUpdateValueByIdConcurrenceControlOptimisticCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [Value]={SQLiteDataCommand.GetParameterName(1)} WHERE [Id]={SQLiteDataCommand.GetParameterName(0)} AND [VersionId] = {SQLiteDataCommand.GetParameterName(2)} AND [IsDeleted] = 0 AND ([Value] IS NULL OR [Value] <> {SQLiteDataCommand.GetParameterName(1)});SELECT changes();",
                3, true);
        }

        /// <summary>
        /// Variant for writing NULL: because NULL &lt;&gt; NULL is never true in SQL, the
        /// difference test becomes Value IS NOT NULL, so writing NULL over NULL reports 0 changes.
        /// The parameter layout matches the non-null variant.
        /// </summary>
        private DataCommand CreateUpdateValueByIdWithNullValueConcurrenceControlOptimisticCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [Value]={SQLiteDataCommand.GetParameterName(1)} WHERE [Id]={SQLiteDataCommand.GetParameterName(0)} AND [VersionId] = {SQLiteDataCommand.GetParameterName(2)} AND [IsDeleted] = 0 AND [Value] IS NOT NULL;SELECT changes();",
                3, true);
        }

        private DataCommand CreateUpdateValueByIdConcurrencyControlNoneCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [Value]={SQLiteDataCommand.GetParameterName(1)}, [IsDeleted] = 0 WHERE [Id]={SQLiteDataCommand.GetParameterName(0)} AND ([Value] IS NULL OR [Value] <> {SQLiteDataCommand.GetParameterName(1)});SELECT changes();",
                2, true);
        }

        /// <summary>
        /// NULL-value form of the previous command, using IS NOT NULL as the change test for the
        /// same reason as the optimistic variant.
        /// </summary>
        private DataCommand CreateUpdateValueByIdWithNullValueConcurrencyControlNoneCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [Value]={SQLiteDataCommand.GetParameterName(1)}, [IsDeleted] = 0 WHERE [Id]={SQLiteDataCommand.GetParameterName(0)} AND [Value] IS NOT NULL;SELECT changes();",
                2, true);
        }

        private DataCommand CreateUpdateValueByKeyConcurrencyControlNoneCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [Value]={SQLiteDataCommand.GetParameterName(2)}, [IsDeleted] = 0 WHERE [Name]={SQLiteDataCommand.GetParameterName(0)} AND [CategoryId]={SQLiteDataCommand.GetParameterName(1)} AND ([Value] IS NULL OR [Value] <> {SQLiteDataCommand.GetParameterName(2)}) RETURNING [Id]",
                3, true);
        }

        /// <summary>
        /// NULL-value form of the key update, with the same IS NOT NULL change test.
        /// </summary>
        private DataCommand CreateUpdateValueByKeyWithNullValueConcurrencyControlNoneCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [Value]={SQLiteDataCommand.GetParameterName(2)}, [IsDeleted] = 0 WHERE [Name]={SQLiteDataCommand.GetParameterName(0)} AND [CategoryId]={SQLiteDataCommand.GetParameterName(1)} AND [Value] IS NOT NULL RETURNING [Id]",
                3, true);
        }

        /// <summary>
        /// Resolves a Name/CategoryId pair to its Id, including deleted rows, since IsDeleted is
        /// not checked.
        /// </summary>
        private DataCommand CreateReadIdByKeyCommand()
        {
            return dataStorage.CreateCommand($"SELECT [Id] FROM [KeyValueStore] WHERE [Name]={SQLiteDataCommand.GetParameterName(0)} AND [CategoryId]={SQLiteDataCommand.GetParameterName(1)};", 2, true);
        }

        /// <summary>
        /// Upsert by key: a new Name/CategoryId pair is inserted. A conflict on that unique pair
        /// updates the row only if it was deleted, restoring it with the new value. A conflict with
        /// a live row leaves it untouched, and because the DO UPDATE WHERE fails, RETURNING yields
        /// no row.
        /// </summary>
        private DataCommand CreateInsertOrReviveDeletedByKeyCommand()
        {
            return dataStorage.CreateCommand(
                    // insert when nothing is duplicated (most common)
                    $"INSERT INTO [KeyValueStore] ([Name],[CategoryId],[Value]) VALUES({SQLiteDataCommand.GetParameterName(0)},{SQLiteDataCommand.GetParameterName(1)},{SQLiteDataCommand.GetParameterName(2)}) " +

                    // otherwise update
                    $"ON CONFLICT([Name],[CategoryId]) " +
                    $"DO UPDATE SET [IsDeleted]=0,[Value] = {SQLiteDataCommand.GetParameterName(2)} " +
                    $"WHERE [CategoryId]={SQLiteDataCommand.GetParameterName(1)} AND [Name]={SQLiteDataCommand.GetParameterName(0)} AND [IsDeleted] = 1 " +
                    "RETURNING [Id];",
                    3, true);
        }

        /// <summary>
        /// Returns the deletion flag and version of one Id, which together tell a removed row apart
        /// from one whose version has moved on.
        /// </summary>
        private DataCommand CreateReadIsDeletedAndVersionIdCommand()
        {
            return dataStorage.CreateCommand($"SELECT [IsDeleted],[VersionId] FROM [KeyValueStore] WHERE [Id] = {SQLiteDataCommand.GetParameterName(0)};", 1, true);
        }

        private DataCommand CreateRemoveKeyByIdConcurrenceControlOptimisticCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [IsDeleted]=1, [Value] = NULL WHERE [Id]={SQLiteDataCommand.GetParameterName(0)} AND [VersionId] = {SQLiteDataCommand.GetParameterName(1)};SELECT changes();",
                2, true);
        }

        /// <summary>
        /// Unconditional soft delete by key; it has no changes() query, so the caller gets no
        /// indication of whether a row matched.
        /// </summary>
        private DataCommand CreateRemoveKeyValueByKeyConcurrenceControlNoneCommand()
        {
            return dataStorage.CreateCommand(
                $"UPDATE [KeyValueStore] SET [IsDeleted]=1, [Value] = NULL WHERE [Name]={SQLiteDataCommand.GetParameterName(0)} AND [CategoryId]={SQLiteDataCommand.GetParameterName(1)};",
                2, true);
        }

        /// <summary>
        /// Unconditional soft delete by Id, also without a change count.
        /// </summary>
        private DataCommand CreateRemoveIdConcurrenceControlNoneCommand()
        {
            return dataStorage.CreateCommand($"UPDATE [KeyValueStore] SET [IsDeleted]=1, [Value] = NULL WHERE [Id]={SQLiteDataCommand.GetParameterName(0)};", 1, true);
        }
        #endregion

        /// <summary>
        /// Indexing throws KeyNotFoundException for a type not registered in the constructor;
        /// reading Value builds the command on first use.
        /// </summary>
        DataCommand IPreparedDataCommandProvider.GetDataCommand(DataCommandType dataCommandType)
            => dataCommands[dataCommandType].Value;

        private void CheckDisposed()
            => ObjectDisposedException.ThrowIf(isDisposed, this);

        /// <summary>
        /// Commands that were never requested stay uncreated, because reading Value would build
        /// them. The list is sized to the table so it never has to grow.
        /// </summary>
        public void Dispose()
        {
            List<DataCommand> copy = new List<DataCommand>(dataCommands.Count);
            lock (syncRoot)
            {
                isDisposed = true;
                foreach (var lazilyEvaluated in dataCommands.Values)
                {
                    // The loop runs under the lock that also sets isDisposed, so a factory that
                    // starts later sees the flag and throws.
                    if (lazilyEvaluated.IsValueCreated)
                        copy.Add(lazilyEvaluated.Value);
                }
            }

            // we dispose the commands outside of the lock because they need to acquire a lock from the connection,
            // which might be already be held by an on-going commands execution
            copy.ForEach(dc => dc.Dispose());

        }
    }
}
