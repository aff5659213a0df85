/*
 * Defines relative date names, comparison operators and period units (day to year) for the query
 * language utilities.
 */
namespace OfficeSuite.Mail.QueryLanguage.Utils;

internal enum DateEnum
{
    LastWeek,
    LastMonth,
    LastYear,
    ThisWeek,
    ThisMonth,
    ThisYear,
    NextWeek,
    NextMonth,
    NextYear,
    Today,
    Yesterday,
    Tomorrow
}

internal enum Operator
{
    /// <summary>
    /// None has value zero, so an unassigned Operator defaults to it.
    /// </summary>
    None,
    Space,
    Equals,
    LessThan,
    LessThanOrEquals,
    HigherThan,
    HigherThanOrEquals
}

internal enum Period
{
    Day,
    Week,
    Month,
    Year
}
