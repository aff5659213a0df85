/*
 * Stores one content column per row as a SQLite blob and gives callers stream access to it. Rows
 * are inserted or updated with a zeroblob of the content length, or NULL when no length is given,
 * and the bytes are then written through OpenWriteableStream. Opening a stream first runs a
 * HasContent query. Only when content exists does OpenStream create a blob from a prepared SELECT
 * [RowId] command and pass a BlobStream to the caller's action; the stream is read-only or
 * writeable depending on the execution context type. Prepared commands are cached per where column
 * under names built from that column's name.
 */
using System.Linq;
using System;
using System.Text;

namespace OfficeSuite.Organizer.Data
{
    /// <summary>
    /// Provides the general repository methods.
    /// </summary>
    /// <typeparam name="T">The type of item in this data repository.</typeparam>
    /// <typeparam name="TColumn">The type of field in this data repository.</typeparam>
    public abstract class StreamingDataRepository<T, TColumn> : UnobservableDataRepository<T, TColumn>, IStreamingDataRepository<T, TColumn>
        where T : DataItem
        where TColumn : Enum
    {
        /// <summary>
        /// Appended after the where column's name to name its prepared command; where column Id
        /// gives IdHasContent and IdSelectRowId.
        /// </summary>
        private const string HasContentCommandName = "HasContent";
        private const string SelectRowIdCommandNamePrefix = "SelectRowId";

        protected abstract TColumn ContentColumn { get; }

        /// <summary>
        /// DisableCache is always added to whatever options the caller passes.
        /// </summary>
        public StreamingDataRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.None) : base(dataContext, DataRepositoryOptions.DisableCache | options)
        {
        }

        /// <summary>
        /// OpenStream chooses the stream class from the type of the execution context, so this path
        /// differs from OpenWriteableStream only in running through Read.
        /// </summary>
        private bool OpenReadOnlyStream(TColumn blobColumn, TColumn whereColumn, object whereStatementValue, Action<BlobStream> streamAction)
        {
            return Read(executionContext => OpenStream(blobColumn, whereColumn, whereStatementValue, streamAction, executionContext));
        }

        private bool OpenWriteableStream(TColumn blobColumn, TColumn whereColumn, object whereStatementValue, Action<BlobStream> streamAction)
        {
            return Write(executionContext => OpenStream(blobColumn, whereColumn, whereStatementValue, streamAction, executionContext));
        }

        /// <summary>
        /// Builds the one-parameter statement SELECT [RowId] FROM [table] WHERE [column]= parameter
        /// 0, which CreateBlob later receives, and registers it as a prepared command under
        /// commandName.
        /// </summary>
        private void CreateSelectBlobColumnPreparedCommand(string commandName, string columnName)
        {
            var builder = new StringBuilder(100);

            builder.Append("SELECT");
            builder.AppendColumnName("RowId", true, false);
            builder.AppendFrom();
            builder.AppendTableName(TableName, false, false);
            builder.AppendWhere();

            builder.AppendColumnName(columnName, false, false);
            builder.Append('=');
            builder.Append(DataCommand.GetParameterName(0));
            builder.Append(';');

            AddPreparedCommand(commandName, builder.ToString(), 1);
        }

        /// <summary>
        /// Returns false without calling streamAction when no row matches or the content is NULL.
        /// Otherwise the blob and the stream are disposed as soon as streamAction returns, so the
        /// stream must not be kept.
        /// </summary>
        private bool OpenStream(TColumn blobColumn, TColumn whereColumn, object whereStatementValue, Action<BlobStream> streamAction, IExecutionContext executionContext)
        {
            string whereColumnName = FieldsToColumnNameMap[whereColumn];
            string blobColumnName = FieldsToColumnNameMap[blobColumn];
            string commandName = whereColumnName + SelectRowIdCommandNamePrefix;

            var selectRowIdCommand = GetOrAddPreparedCommand(executionContext, commandName, () => CreateSelectBlobColumnPreparedCommand(commandName, whereColumnName));
            // The where value is bound before the content check, so the RowId command is ready
            // when CreateBlob receives it.
            selectRowIdCommand.SetParameter(0, whereStatementValue);

            bool hasContent = HasContent(executionContext, whereColumn, whereStatementValue);

            if (hasContent)
            {
                // Any context type other than Read gets a WriteableBlobStream.
                using (IBlob blob = SQLiteDependent.Blob.CreateBlob(executionContext, selectRowIdCommand, TableName, blobColumnName))
                using (BlobStream stream = (executionContext.Type != ExecutionContextType.Read ? new WriteableBlobStream(blob) : (BlobStream)new ReadonlyBlobStream(blob)))
                {
                    streamAction(stream);
                }
            }

            return hasContent;
        }

        /// <summary>
        /// Lists a value for every field in AllFields order with no column list, so that order must
        /// match the table's columns. The content column gets zeroblob(length) or NULL and is
        /// skipped in the parameter numbering: fields Id, Name, Content, Date give parameters 0 and
        /// 1, the zeroblob, then parameter 2, and parameterCount is 3.
        /// </summary>
        private string CreateInsertZeroBlobStatement(long? length, out int parameterCount, bool autoincrement)
        {
            // A length of 1024 gives zeroblob(1024), a blob of 1024 zero bytes; SQLite blob
            // streams cannot change a blob's size, so the length must cover all the content.
            string zeroBlobValue = length != null ? $"zeroblob({length})" : "NULL";
            var builder = new StringBuilder(100);

            builder.Append("INSERT INTO");
            builder.AppendTableName(TableName, true, true);
            builder.Append("VALUES");
            builder.Append(' ');
            builder.Append('(');

            parameterCount = 0;

            for (int i = 0; i < AllFields.Count; i++)
            {
                var column = AllFields[i];

                if (AreEqual(ContentColumn, column))
                {
                    builder.Append(zeroBlobValue);
                }
                else
                {
                    builder.Append(DataCommand.GetParameterName(parameterCount++));
                }

                // The comma is written after every value except the last.
                if (i + 1 < AllFields.Count)
                {
                    builder.AppendComma(trailingWhitespace: true);
                }
            }

            builder.Append(')');
            builder.Append(';');

            if (autoincrement)
            {
                builder.Append("SELECT");
                builder.Append(' ');
                builder.Append("last_insert_rowid()");
                builder.Append(';');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Sets the content of every row whose where column equals parameter 0 to zeroblob(length)
        /// or NULL.
        /// </summary>
        private string CreateUpdateZeroBlobStatement(TColumn whereColumn, TColumn contentColumn, long? length)
        {
            string zeroBlobValue = length != null ? $"zeroblob({length})" : "NULL";
            return $"UPDATE {TableName} SET {FieldsToColumnNameMap[contentColumn]} = {zeroBlobValue} WHERE {FieldsToColumnNameMap[whereColumn]}={DataCommand.GetParameterName(0)};";
        }

        private string CreateDeleteWhereStatement(TColumn whereColumn)
        {
            return $"DELETE FROM {TableName} WHERE {FieldsToColumnNameMap[whereColumn]}={DataCommand.GetParameterName(0)};";
        }

        /// <summary>
        /// The loop starts at field 1 and parameter 0 takes the id, so the first field in AllFields
        /// is treated as the id column. With auto-increment the id is bound as NULL and the value
        /// from last_insert_rowid is stored on the item; otherwise a new id is fetched and set
        /// before the insert runs.
        /// </summary>
        protected void InsertZeroBlob(T item, long? contentLength, IExecutionContext executionContext)
        {
            string insertSqlStatement = CreateInsertZeroBlobStatement(contentLength, out int parameterCount, IsAutoIncrement);

            using (DataCommand command = CreateCommand(executionContext, insertSqlStatement, parameterCount))
            {
                int allFieldCount = AllFields.Count();

                if (IsAutoIncrement)
                {
                    command.SetParameter(0, null);
                }
                else
                {
                    SetId(item, GetNextUniqueId(executionContext));
                    command.SetParameter(0, item.Id);
                }

                int parameterIndex = 1;

                for (int i = 1; i < allFieldCount; i++)
                {
                    var column = AllFields[i];

                    if (!AreEqual(column, ContentColumn))
                    {
                        // Parameter numbers skip the content column, as in
                        // CreateInsertZeroBlobStatement.
                        command.SetParameter(parameterIndex++, GetValue(item, AllFields[i]));
                    }
                }

                if (IsAutoIncrement)
                {
                    // The scalar comes back as a long and is cast to ulong for the item's id.
                    SetId(item, (ulong)(long)executionContext.ExecuteScalar(command));
                }
                else
                {
                    try
                    {
                        executionContext.ExecuteNonQuery(command);
                    }
                    catch
                    {
                        // The item's id is reset to 0 before rethrowing, so it does not keep the
                        // id allocated for a row that was never written.
                        SetId(item, 0);
                        throw;
                    }
                }
            }
        }

        public void InsertZeroBlob(T item, long? contentLength)
        {
            Write(executionContext => InsertZeroBlob(item, contentLength, executionContext));
        }

        /// <summary>
        /// The statement text is built on each call, outside Write, and runs as a plain command,
        /// not a prepared one.
        /// </summary>
        public void UpdateZeroBlob(TColumn whereColumn, object whereValue, long? length)
        {
            string updateBlobStatement = CreateUpdateZeroBlobStatement(whereColumn, ContentColumn, length);
            Write(executionContext =>
            {
                using (DataCommand updateCommand = CreateCommand(executionContext, updateBlobStatement, 1))
                {
                    updateCommand.SetParameter(0, whereValue);
                    executionContext.ExecuteNonQuery(updateCommand);
                }
            });
        }

        /// <summary>
        /// Removes every row whose where column equals whereValue.
        /// </summary>
        protected void DeleteWhere(TColumn whereColumn, object whereValue)
        {
            string deleteStatement = CreateDeleteWhereStatement(whereColumn);
            Write(executionContext =>
            {
                using (DataCommand deleteCommand = CreateCommand(executionContext, deleteStatement, 1))
                {
                    deleteCommand.SetParameter(0, whereValue);
                    executionContext.ExecuteNonQuery(deleteCommand);
                }
            });
        }

        public bool OpenReadOnlyStream(TColumn whereColumnm, object whereValue, Action<BlobStream> streamAction)
        {
            return OpenReadOnlyStream(ContentColumn, whereColumnm, whereValue, streamAction);
        }

        public bool OpenWriteableStream(TColumn whereColumn, object whereValue, Action<BlobStream> streamAction)
        {
            return OpenWriteableStream(ContentColumn, whereColumn, whereValue, streamAction);
        }

        /// <summary>
        /// The prepared command name includes the where column so each where column gets its own
        /// prepared command.
        /// </summary>
        private void CreateHasContentCommand(string commandName, TColumn whereColumn)
        {
            // CreateHasContent sets parameterCount to 1, its only parameter being the where value.
            string hasContentStatement = SqlStringFactory.CreateHasContent(TableName,
                FieldsToColumnNameMap[ContentColumn],
                FieldsToColumnNameMap[whereColumn],
                out int parameterCount);

            AddPreparedCommand(commandName, hasContentStatement, parameterCount);
        }

        /// <summary>
        /// Returns false both when no row matches, because the scalar is then null, and when the
        /// content is NULL, because the query then yields 0.
        /// </summary>
        private bool HasContent(IExecutionContext executionContext, TColumn whereColumn, object whereValue)
        {
            string commandName = FieldsToColumnNameMap[whereColumn] + HasContentCommandName;
            var hasContentCommand = GetOrAddPreparedCommand(executionContext, commandName, () => CreateHasContentCommand(commandName, whereColumn));
            hasContentCommand.SetParameter(0, whereValue);

            bool hasContent = false;
            object result = executionContext.ExecuteScalar(hasContentCommand);

            if (result != null)
            {
                hasContent = (long)result > 0;
            }

            return hasContent;
        }

        public bool HasContent(TColumn whereColumn, object whereValue)
        {
            return Read(executionContext => HasContent(executionContext, whereColumn, whereValue));
        }
    }
}
