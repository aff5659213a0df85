/*
 * Holds a compiled trigger: its id, its non-null filters, and whether its source listed a null
 * filter. Always is one shared instance with no filters, carrying the reserved always id.
 */
using System.Collections.Immutable;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

internal sealed class RuleTrigger
{
    internal RuleTrigger(long id, ImmutableArray<RuleFilter> filters, bool hasNullFilter)
    {
        Id = id;
        Filters = filters;
        HasNullFilter = hasNullFilter;
    }

    internal long Id { get; }

    internal ImmutableArray<RuleFilter> Filters { get; }

    internal bool HasNullFilter { get; }

    internal static RuleTrigger Always { get; } =
        new(RulesSnapshot.AlwaysTriggerId, ImmutableArray<RuleFilter>.Empty, hasNullFilter: false);
}
