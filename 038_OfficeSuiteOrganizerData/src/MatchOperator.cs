namespace OfficeSuite.Organizer.Data;

public enum MatchOperator
{
	None,
	Equal,
	NotEqual,
	GreaterThan,
	GreaterThanEqual,
	LessThan,
	LessThanEqual,
	EqualTo = Equal,
	NotEqualTo = NotEqual
}
