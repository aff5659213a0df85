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
	// The names that the callers use for the same operators
	Equals = Equal,
	NotEquals = NotEqual,
	NonEqual = NotEqual,
	IsNot = NotEqual,
	GreaterThanOrEquals = GreaterThanEqual,
	LessThanOrEqual = LessThanEqual,
	EqualTo = Equal,
	NotEqualTo = NotEqual
}
