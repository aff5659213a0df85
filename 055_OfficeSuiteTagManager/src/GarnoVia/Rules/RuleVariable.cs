/*
 * Holds one compiled variable candidate: its name, its parameters, and the ids of the triggers
 * that enable and disable it.
 */
using System;
using System.Collections.Immutable;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal sealed class RuleVariable
{
    internal RuleVariable(
        string name,
        string? collectionName,
        string? type,
        ImmutableArray<RuleParameter> parameters,
        ImmutableArray<long> enablingTriggers,
        ImmutableArray<long> disablingTriggers)
    {
        Name = name;
        // Only the exact, case-sensitive type "v" sets this. Every other type, null included,
        // leaves it false.
        IgnoresTriggers = string.Equals(type, "v", StringComparison.Ordinal);
        Parameters = parameters;
        EnablingTriggers = enablingTriggers;
        DisablingTriggers = disablingTriggers;
        // A null part concatenates as empty text, so a plain variable of type "k" reads "k " with
        // a trailing space.
        Description = type + " " + collectionName;
    }

    internal string Name { get; }

    internal bool IgnoresTriggers { get; }

    internal ImmutableArray<RuleParameter> Parameters { get; }

    internal ImmutableArray<long> EnablingTriggers { get; }

    internal ImmutableArray<long> DisablingTriggers { get; }

    internal string Description { get; }

    /// <summary>
    /// Gives the raw value of the first matching parameter. Null means either no such key or a null
    /// value.
    /// </summary>
    internal string? Parameter(string key) => RuleParameter.Find(Parameters, key)?.Value;
}
