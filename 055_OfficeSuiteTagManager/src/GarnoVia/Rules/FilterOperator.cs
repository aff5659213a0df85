/*
 * Comparison operators for rule filters; Unknown is first, so it is the default value.
 */
namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal enum FilterOperator
{
    Unknown,
    EqualTo,
    GreaterThan,
    GreaterThanOrEqualTo,
    LessThan,
    LessThanOrEqualTo,
    StartsWith,
    EndsWith,
    Contains,
    MatchesRegex,
}
