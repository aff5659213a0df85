/*
 * Turns a filter's type string into an operator once, at construction, and later evaluates that
 * operator on two string arguments. The ordering and equality operators compare as integers when
 * both arguments parse, and otherwise fall back to ordinal string comparison. The substring
 * operators compare ordinally and case-sensitively. Regex matching is delegated to a function the
 * caller supplies. Evaluate inverts the comparison's result when negate is set. Argument and Flag
 * read the filter's parameters through RuleParameter.Find.
 */
using System;
using System.Collections.Immutable;
using System.Globalization;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal sealed class RuleFilter
{
    internal RuleFilter(string? type, ImmutableArray<RuleParameter> parameters)
    {
        Operator = ParseOperator(type);
        Parameters = parameters;
    }

    internal FilterOperator Operator { get; }

    internal ImmutableArray<RuleParameter> Parameters { get; }

    /// <summary>
    /// Returns the first parameter whose key matches exactly, or Missing when there is none.
    /// </summary>
    internal RuleArgument Argument(string key) =>
        RuleParameter.Find(Parameters, key)?.Argument ?? RuleArgument.Missing;

    /// <summary>
    /// True only when the parameter exists, its value is not null, and bool.TryParse reads it as
    /// true (for example "True" or "true"). Anything unparsable counts as false.
    /// </summary>
    internal bool Flag(string key) =>
        RuleParameter.Find(Parameters, key) is { Value: { } value }
        && bool.TryParse(value, out bool flag)
        && flag;

    internal bool Evaluate(
        string? arg0,
        string? arg1,
        bool negate,
        Func<string, string, bool> matchesRegex)
    {
        // Negation also applies to an Unknown operator, so a negated unrecognised filter evaluates
        // to true.
        bool result = Compare(arg0, arg1, matchesRegex);
        return negate ? !result : result;
    }

    /// <summary>
    /// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -5 " parses.
    /// Null, text and out-of-range numbers such as "2147483648" give null, which selects the string
    /// fallback.
    /// </summary>
    private static int? ParseInt(string? value) =>
        int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number)
            ? number
            : null;

    /// <summary>
    /// "equals", "greater", "less" and "contains" match in any case. The compound names match only
    /// their exact camelCase or upper snake spelling, so "GreaterOrEquals" yields Unknown.
    /// </summary>
    private static FilterOperator ParseOperator(string? type)
    {
        if (string.Equals(type, "equals", StringComparison.OrdinalIgnoreCase))
        {
            return FilterOperator.EqualTo;
        }

        if (string.Equals(type, "greater", StringComparison.OrdinalIgnoreCase))
        {
            return FilterOperator.GreaterThan;
        }

        if (type is "greaterOrEquals" or "GREATER_OR_EQUALS")
        {
            return FilterOperator.GreaterThanOrEqualTo;
        }

        if (string.Equals(type, "less", StringComparison.OrdinalIgnoreCase))
        {
            return FilterOperator.LessThan;
        }

        if (type is "lessOrEquals" or "LESS_OR_EQUALS")
        {
            return FilterOperator.LessThanOrEqualTo;
        }

        if (type is "startsWith" or "STARTS_WITH")
        {
            return FilterOperator.StartsWith;
        }

        if (type is "endsWith" or "ENDS_WITH")
        {
            return FilterOperator.EndsWith;
        }

        if (string.Equals(type, "contains", StringComparison.OrdinalIgnoreCase))
        {
            return FilterOperator.Contains;
        }

        if (type is "matchRegex" or "MATCH_REGEX")
        {
            return FilterOperator.MatchesRegex;
        }

        // Any other string, null included, lands here, and Compare evaluates Unknown to false.
        return FilterOperator.Unknown;
    }

    private bool Compare(string? arg0, string? arg1, Func<string, string, bool> matchesRegex)
    {
        // Stays false for Unknown, which has no case in the switch.
        bool result = false;

        switch (Operator)
        {
            case FilterOperator.EqualTo:
            {
                // Example: "007" and "7" both parse to 7 and are equal. "7" and "seven" fall back
                // to exact string equality and differ, and two nulls are equal.
                int? left = ParseInt(arg0);
                int? right = ParseInt(arg1);
                result = left.HasValue && right.HasValue
                    ? left.Value == right.Value
                    : string.Equals(arg0, arg1);
                break;
            }

            case FilterOperator.GreaterThan:
            {
                int? left = ParseInt(arg0);
                int? right = ParseInt(arg1);
                // Example: "10" against "9" compares numerically and is greater. "10" against "9a"
                // compares ordinally and is less, because '1' sorts before '9'. A null string
                // sorts before any non-null one.
                result = left.HasValue && right.HasValue
                    ? left.Value > right.Value
                    : string.CompareOrdinal(arg0, arg1) > 0;
                break;
            }

            case FilterOperator.GreaterThanOrEqualTo:
            {
                int? left = ParseInt(arg0);
                int? right = ParseInt(arg1);
                result = left.HasValue && right.HasValue
                    ? left.Value >= right.Value
                    : string.CompareOrdinal(arg0, arg1) >= 0;
                break;
            }

            case FilterOperator.LessThan:
            {
                int? left = ParseInt(arg0);
                int? right = ParseInt(arg1);
                result = left.HasValue && right.HasValue
                    ? left.Value < right.Value
                    : string.CompareOrdinal(arg0, arg1) < 0;
                break;
            }

            case FilterOperator.LessThanOrEqualTo:
            {
                int? left = ParseInt(arg0);
                int? right = ParseInt(arg1);
                result = left.HasValue && right.HasValue
                    ? left.Value <= right.Value
                    : string.CompareOrdinal(arg0, arg1) <= 0;
                break;
            }

            case FilterOperator.StartsWith:
                // Both arguments must be non-null here. The ! operators only silence nullable
                // warnings, and nothing checks the values.
                result = arg0!.StartsWith(arg1!, StringComparison.Ordinal);
                break;

            case FilterOperator.EndsWith:
                result = arg0!.EndsWith(arg1!, StringComparison.Ordinal);
                break;

            case FilterOperator.Contains:
                result = arg0!.Contains(arg1!, StringComparison.Ordinal);
                break;

            case FilterOperator.MatchesRegex:
                // Arguments are passed in the order arg0, arg1. The delegate decides matching
                // rules such as case sensitivity.
                result = matchesRegex(arg0!, arg1!);
                break;
        }

        return result;
    }
}
