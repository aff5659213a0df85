/*
 * Adapts an IDbFunction to System.Data.SQLite's SQLiteFunction, so each call from SQL is passed
 * unchanged to that function's Invoke.
 */
using System.Data.SQLite;

namespace OfficeSuite.Organizer.Data.Functions;

public class SQLiteFunctionWrapper : SQLiteFunction
{
	private readonly IDbFunction dbFunction;

	public SQLiteFunctionWrapper(IDbFunction dbFunction)
	{
		this.dbFunction = dbFunction;
	}

	public override object Invoke(object[] args)
	{
		return dbFunction.Invoke(args);
	}
}
