/*
 * Wraps one SQLiteCommand with a fixed number of positional parameters named @0, @1 and so on,
 * optionally prepared once at construction. The parameter objects are created up front but are
 * added to the command only as SetParameter reaches each index in order. Values are coerced to
 * types the provider accepts. Disposal runs under the owning connection's lock.
 */
using System.Data.SQLite;
using System;
using System.Data.Common;

namespace QuareFen.LocalStorage.SQLite
{
    internal class SQLiteDataCommand : IDisposable
    {
        const int MaxParametersCount = 999;
        /// <summary>
        /// Caches the names so repeated calls return the same string; an index of 999 or more
        /// throws IndexOutOfRangeException.
        /// </summary>
        static readonly string[] paramNames = new string[MaxParametersCount];

        public static string GetParameterName(int index)
        {
            if (paramNames[index] == null)
            {
                paramNames[index] = $"@{index}";
            }
            return paramNames[index];
        }

        readonly int parametersCount;
        readonly SQLiteDataConnection dataConnection;
        SQLiteCommand command;
        SQLiteParameter[] sqlParams;

        public SQLiteDataCommand(string sql, int parametersCount, bool prepared, SQLiteDataConnection dataConnection, Func<SQLiteCommand> sqliteCommandFactory)
        {
            this.parametersCount = parametersCount;
            this.dataConnection = dataConnection;
            command = sqliteCommandFactory();

            // If setting the text, creating the parameters or preparing throws, the command is
            // disposed before the exception is rethrown, so a failed construction leaves no
            // command open.
            try
            {
                command.CommandText = sql;

                sqlParams = new SQLiteParameter[parametersCount];
                for (int i = 0; i < parametersCount; i++)
                {
                    sqlParams[i] = command.CreateParameter();
                    sqlParams[i].ParameterName = GetParameterName(i);
                }

                if (prepared)
                {
                    command.Prepare();
                }
            }
            catch (Exception)
            {
                command.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Parameters must be added in order: an index equal to the current count appends the
        /// premade parameter, a lower index overwrites an existing value, and skipping ahead
        /// throws. For example, with two parameters added, index 2 appends, 1 updates and 3 fails.
        /// Added parameters stay on the command, so later executions reuse them.
        /// </summary>
        public void SetParameter(int index, object value)
        {
            if (index == command.Parameters.Count)
                command.Parameters.Add(sqlParams[index]);
            else if (index > command.Parameters.Count)
                throw new InvalidOperationException("invalid index");

            command.Parameters[index].Value = CoerceParameterValue(value);
        }

        /// <summary>
        /// This little workaround is because one Microsoft.Data.Sqlite just cannot take a DateTime since it throws an exception.
        /// If we in the future upgrade the Microsoft.Data.Sqlite then we will be lucky to get rid of this ugly approach.
        /// </summary>
        private static object CoerceParameterValue(object value)
                => value switch
                {
                    null => DBNull.Value,
                    DateTime dt => dt.Ticks,
                    char c => (long) c,
                    _ => value
                };

        /// <summary>
        /// ResetDbType lets the parameter's type be inferred again from its next value; indexes not
        /// yet added are ignored.
        /// </summary>
        public void ResetParameterType(int index)
        {
            if (index < command.Parameters.Count)
            {
                command.Parameters[index].ResetDbType();
            }
        }

        /// <summary>
        /// A null transaction detaches the command; otherwise the wrapper's DbTransaction must be a
        /// SQLiteTransaction, or the cast throws.
        /// </summary>
        public void SetTransaction(Transaction transaction)
        {
            if (transaction == null)
            {
                command.Transaction = null;
            }
            else
            {
                command.Transaction = (SQLiteTransaction)transaction.DbTransaction;
            }
        }

        public DbDataReader ExecuteReader()
        {
            return command.ExecuteReader();
        }

        public object ExecuteScalar()
        {
            return command.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            using (dataConnection.AcquireLock())
            {
                command.Dispose();
                DecrementUndisposedDataCommands();
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        void IncrementUndisposedDataCommands(string sql, string db)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        void DecrementUndisposedDataCommands()
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public static void AssertNoUndisposedDataCommands()
        {
            
        }
    }
}
