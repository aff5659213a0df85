/*
 * Lists the case-insensitive comparisons, or none, that a where-clause condition can make.
 */
namespace OfficeSuite.Organizer.Data;

public enum CaseInsensitiveMatchOperator
{
	None,
	Equal,
	NotEqual
}
