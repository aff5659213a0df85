/*
 * Maps this library's function kinds onto System.Data.SQLite's FunctionType so that a function can
 * be bound to a connection.
 */
namespace OfficeSuite.Organizer.Data.Functions;

public static class DbFunctionTypeExtensions
{
	public static System.Data.SQLite.FunctionType ToFunctionType(this DbFunctionType wrappedFunctionType)
	{
		// Scalar is also the result for any value outside the three named cases, such as an
		// integer cast to the enum.
		System.Data.SQLite.FunctionType result = System.Data.SQLite.FunctionType.Scalar;
		switch (wrappedFunctionType)
		{
		case DbFunctionType.Scalar:
			result = System.Data.SQLite.FunctionType.Scalar;
			break;
		case DbFunctionType.Collation:
			result = System.Data.SQLite.FunctionType.Collation;
			break;
		case DbFunctionType.Aggregate:
			result = System.Data.SQLite.FunctionType.Aggregate;
			break;
		}
		return result;
	}
}
