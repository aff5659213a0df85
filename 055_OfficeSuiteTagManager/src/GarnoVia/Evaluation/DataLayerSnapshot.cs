using System;
using System.Collections.Immutable;

namespace OfficeSuite.TagManager.GarnoVia.Evaluation;

/// <summary>
/// The variables visible to one evaluation: the seeds the host registered
/// plus the values written so far. The snapshot is immutable; every change
/// returns a new snapshot.
/// </summary>
internal sealed class DataLayerSnapshot
{
    private DataLayerSnapshot(
        ImmutableDictionary<string, string> seeds,
        ImmutableDictionary<string, string> writes)
    {
        Seeds = seeds;
        Writes = writes;
    }

    /* The values the host registered: a name that was registered answers even
       with an empty value, and one that was never registered is not found. */
    internal ImmutableDictionary<string, string> Seeds { get; }

    /* What has been written: a written variable answers from here, whatever
       the host had registered under the same name. */
    internal ImmutableDictionary<string, string> Writes { get; }

    /* A written variable takes priority over what the host registered
       under the same name. */
    internal bool TryGetValue(string key, out string? value)
        => Writes.TryGetValue(key, out value) || Seeds.TryGetValue(key, out value);

    /// <summary>
    /// The same answers as reading each name in full, written names shadowing the
    /// seeds; a batched caller reads this once instead of merging per name.
    /// </summary>
    internal ImmutableDictionary<string, string> Combined()
        => Seeds.SetItems(Writes);

    internal DataLayerSnapshot WithWrite(string key, string value)
    {
        // Rewriting a name with the value it already has changes nothing, so the
        // original snapshot is the answer.
        if (Writes.TryGetValue(key, out string? written) && string.Equals(written, value, StringComparison.Ordinal))
        {
            return this;
        }

        return new(Seeds, Writes.SetItem(key, value));
    }

    /// <summary>
    /// The seeds are replaced whole, while writes carry over and keep shadowing them.
    /// </summary>
    internal DataLayerSnapshot WithSeeds(ImmutableDictionary<string, string> seeds)
        => new(seeds.WithComparers(StringComparer.Ordinal), Writes);

    private static readonly ImmutableDictionary<string, string> NoValues =
        ImmutableDictionary.Create<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// One shared empty instance; its contents never change, because every change returns a new
    /// snapshot.
    /// </summary>
    internal static DataLayerSnapshot Empty { get; } = new(NoValues, NoValues);
}
