/*
 * Lists the bitwise operations, or none, that a where-clause condition can apply to a column.
 */
namespace OfficeSuite.Organizer.Data;

public enum BitwiseOperator
{
	None,
	And,
	Or
}
