/*
 * Holds one key/value pair of a variable or filter, with the value parsed into a RuleArgument at
 * construction. Find scans linearly and matches keys case-sensitively, so the earliest of any
 * duplicate keys wins. It returns null when no key matches.
 */
using System;
using System.Collections.Immutable;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal sealed class RuleParameter
{
    internal RuleParameter(string? key, string? value)
    {
        Key = key;
        Value = value;
        Argument = RuleArgument.Parse(value);
    }

    internal string? Key { get; }

    internal string? Value { get; }

    internal RuleArgument Argument { get; }

    internal static RuleParameter? Find(ImmutableArray<RuleParameter> parameters, string key)
    {
        foreach (RuleParameter parameter in parameters)
        {
            if (string.Equals(parameter.Key, key, StringComparison.Ordinal))
            {
                return parameter;
            }
        }

        return null;
    }
}
