/*
 * Wraps one SQLite command with a fixed pool of positional parameters named @0, @1 and so on, the
 * same names the query builder gets from GetParameterName. Parameter objects are created up front
 * but attached to the command only as SetParameter reaches each index in order. Every Execute
 * variant resets a prepared statement when SQLite throws and then rethrows.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Data;

public class DataCommand : IDisposable
{
    /// <summary>
    /// Upper bound on positional parameters: GetParameterName accepts 0 to 998, and any other index
    /// throws IndexOutOfRangeException from the array.
    /// </summary>
    private const int maxParams = 999;

    private static string[] paramNames;

    private readonly SQLiteParameter[] sqlParams;
    private readonly SQLiteCommand command;

    static DataCommand()
    {
        // The names are built once per process, so every command and query builder shares the same
        // strings; index 3 gives "@3".
        paramNames = new string[maxParams];

        for (int i = 0; i < maxParams; i++)
        {
            paramNames[i] = "@" + i.ToString();
        }
    }

    public static string GetParameterName(int index)
    {
        return paramNames[index];
    }

    public int ParametersCount { get; }

    internal DataCommand(string sql, SQLiteConnection connection, bool isReadOnly, int parametersCount = 0)
    {
        IsReadOnlyConnection = isReadOnly;
        ParametersCount = parametersCount;

        // One parameter object per slot is created here, but none is added to command.Parameters
        // yet; SetParameter attaches them.
        sqlParams = new SQLiteParameter[parametersCount];

        command = new SQLiteCommand(sql, connection);

        for (int i = 0; i < parametersCount; i++)
        {
            sqlParams[i] = command.CreateParameter();
            sqlParams[i].ParameterName = paramNames[i];
        }
    }

    internal bool IsReadOnlyConnection { get; }

    internal SQLiteConnection Connection
    {
        get => command.Connection;
        set => command.Connection = value;
    }

    internal SQLiteTransaction Transaction 
    { 
        get => command.Transaction;
        set => command.Transaction = value;
    }

    public void Prepare()
    {
        command.Prepare();
        IsPrepared = true;
    }

    public bool IsPrepared { get; private set; } = false;

    public void Dispose()
    {
        command.Dispose();
    }

    /// <summary>
    /// The first time, indices must be filled in ascending order. An index equal to the attached
    /// count attaches the next parameter, a lower index only overwrites its value, and a higher one
    /// throws. On a fresh command SetParameter(1, x) throws until index 0 has been set, and an
    /// index at or above ParametersCount fails on the sqlParams lookup.
    /// </summary>
    public void SetParameter(int index, object value)
    {
        if (index == command.Parameters.Count)
        {
            command.Parameters.Add(sqlParams[index]);
        }
        else if (index > command.Parameters.Count)
        {
            throw new InvalidOperationException("invalid index");
        }

        command.Parameters[index].Value = value;
    }

    internal int ExecuteNonQuery()
    {
        try
        {
            return command.ExecuteNonQuery();
        }
        catch (SQLiteException)
        {
            // Resetting before rethrowing clears the failed statement's state, and the bare throw
            // keeps the original exception and its stack trace.
            Reset();
            throw;
        }
    }

    internal int ExecuteNonQuery(CommandBehavior behavior)
    {
        try
        {
            return command.ExecuteNonQuery(behavior);
        }
        catch (SQLiteException)
        {
            Reset();
            throw;
        }
    }

    internal object ExecuteScalar()
    {
        try
        {
            return command.ExecuteScalar();
        }
        catch (SQLiteException)
        {
            Reset();
            throw;
        }
    }

    internal object ExecuteScalar(CommandBehavior behavior)
    {
        try
        {
            return command.ExecuteScalar(behavior);
        }
        catch (SQLiteException)
        {
            Reset();
            throw;
        }
    }

    internal SQLiteDataReader ExecuteReader()
    {
        try
        {
            return command.ExecuteReader();
        }
        catch (SQLiteException)
        {
            Reset();
            throw;
        }
    }

    internal SQLiteDataReader ExecuteReader(CommandBehavior behavior)
    {
        try
        {
            return command.ExecuteReader(behavior);
        }
        catch (SQLiteException)
        {
            Reset();
            throw;
        }
    }

    /// <summary>
    /// Only prepared commands are reset, and any error from the reset is swallowed so it never
    /// replaces the SQLiteException the caller is rethrowing.
    /// </summary>
    internal void Reset()
    {
        if (IsPrepared)
        {
            try
            {
                command.Reset();
            }
            catch
            {

            }
        }
    }

    [Conditional("DEBUG")]
    private void IncrementActiveDataCommands(string sql, string db)
    {


    }

    [Conditional("DEBUG")]
    private void DecrementActiveDataCommands()
    {

    }

    [Conditional("DEBUG")]
    public static void AssertNoActiveDataCommands()
    {

    }
}
