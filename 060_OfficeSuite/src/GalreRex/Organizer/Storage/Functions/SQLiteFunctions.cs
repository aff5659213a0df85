/*
 * Connects the app's own function abstractions to System.Data.SQLite. An extension method maps
 * DbFunctionType onto SQLite's FunctionType. A SQLiteFunction subclass hands each SQL call on to a
 * wrapped IDbFunction.
 */
namespace OfficeSuite.Organizer.Storage.Functions
{
    using System.Data.SQLite;

    public static class DbFunctionTypeExtensions
    {
        public static FunctionType ToFunctionType(this DbFunctionType wrappedFunctionType)
        {
            // Scalar is preset, so any enum value that no case below matches falls back to a
            // scalar function.
            FunctionType functionType = FunctionType.Scalar;

            switch (wrappedFunctionType)
            {
                case DbFunctionType.Scalar:
                    functionType = FunctionType.Scalar;
                    break;
                case DbFunctionType.Collation:
                    functionType = FunctionType.Collation;
                    break;
                case DbFunctionType.Aggregate:
                    functionType = FunctionType.Aggregate;
                    break;
            }

            return functionType;
        }
    }

    /// <summary>
    /// Lets any IDbFunction be registered with SQLite without the function knowing about SQLite
    /// types.
    /// </summary>
    internal class SQLiteFunctionWrapper : SQLiteFunction
    {
        private readonly IDbFunction dbFunction;

        public SQLiteFunctionWrapper(IDbFunction dbFunction)
        {
            this.dbFunction = dbFunction;
        }

        /// <summary>
        /// The arguments go through unchanged, and whatever IDbFunction returns becomes the SQL
        /// result.
        /// </summary>
        public override object Invoke(object[] args)
        {
            return dbFunction.Invoke(args);
        }
    }
}
