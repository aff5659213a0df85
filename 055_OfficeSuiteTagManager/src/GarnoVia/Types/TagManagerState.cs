using System.Threading;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using OfficeSuite.TagManager.GarnoVia.Evaluation;
using OfficeSuite.TagManager.GarnoVia.Rules;

namespace OfficeSuite.TagManager.GarnoVia.Types;

/// <summary>
/// One immutable view composing the platform data layer over a loaded release: every getter
/// reads a copy and never locks. Readers hold a copy across their lifetime and never observe a
/// mutation; writes replace the single reference in the proxy.
/// </summary>
internal sealed class TagManagerState : ITagManagerReader
{
    private static readonly ImmutableDictionary<string, string> NoOverrides =
        ImmutableDictionary.Create<string, string>(StringComparer.Ordinal);
    private readonly ITagManagerMonitoring monitoring;

    /// <summary>
    /// The evaluation view for <see cref="Rules"/>, built on the first getter that needs one.
    /// A racing first read builds its own and takes the one published first.
    /// </summary>
    private ConfigurationView? view;

    private TagManagerState(
        RulesSnapshot? rules,
        DataLayerSnapshot dataLayer,
        ImmutableDictionary<string, string> overrides,
        ITagManagerMonitoring monitoring)
    {
        Rules = rules;
        DataLayer = dataLayer;
        Overrides = overrides;
        this.monitoring = monitoring;
    }

    internal RulesSnapshot? Rules { get; }

    internal DataLayerSnapshot DataLayer { get; }

    /// <summary>
    /// The override entries, kept apart from <see cref="DataLayer"/> so a release swap keeps them.
    /// Answered first by every lookup.
    /// </summary>
    internal ImmutableDictionary<string, string> Overrides { get; }
    internal bool IsReady => Rules != null;

    private ConfigurationView View
    {
        get
        {
            ConfigurationView? observed = Volatile.Read(ref view);
            if (observed != null)
            {
                return observed;
            }

            // Throws until a release is held; readers reach this only through Settled or after
            // IsReady.
            ConfigurationView built = new ConfigurationView(Rules ?? throw new InvalidOperationException("A Tag Manager state evaluates nothing before it holds rules."), DataLayer, monitoring);
            // Racing builders keep whichever view was stored first, so all readers of this state
            // share one view.
            return Interlocked.CompareExchange(ref view, built, null) ?? built;
        }
    }

    public bool TryGetBool(string key, out bool value) =>
        TryGetOverrideBool(key, out value) || View.TryGetBool(key, out value);

    public bool TryGetString(string key, out string value) =>
        TryGetOverrideString(key, out value) || View.TryGetString(key, out value);

    public bool TryGetInt(string key, out int value) =>
        TryGetOverrideInt(key, out value) || View.TryGetInt(key, out value);

    public bool TryGetUInt(string key, out uint value) =>
        TryGetOverrideUInt(key, out value) || View.TryGetUInt(key, out value);

    /// <summary>
    /// Overrides are never versions, so this skips their probe.
    /// </summary>
    public bool TryGetVersion(string key, [NotNullWhen(true)] out Version? value) => View.TryGetVersion(key, out value);

    /// <summary>
    /// The start state: the platform values the application supplies at startup, held as
    /// data-layer seeds with no rules yet.
    /// </summary>
    internal static TagManagerState Seeded(IEnumerable<KeyValuePair<string, string>> seeds, ITagManagerMonitoring monitoring)
    {
        ArgumentNullException.ThrowIfNull(seeds);
        ArgumentNullException.ThrowIfNull(monitoring);
        ImmutableDictionary<string, string>.Builder overrides =
            ImmutableDictionary.CreateBuilder<string, string>(StringComparer.Ordinal);
        // Later duplicate keys overwrite earlier ones instead of throwing.
        foreach (KeyValuePair<string, string> seed in seeds)
        {
            overrides[seed.Key] = seed.Value;
        }

        return new TagManagerState(rules: null, DataLayerSnapshot.Empty.WithSeeds(overrides.ToImmutable()), NoOverrides, monitoring);
    }

    internal TagManagerState WithRules(RulesSnapshot rules)
    {
        ArgumentNullException.ThrowIfNull(rules);

        // A release no newer than the one held is ignored.
        return Rules != null && rules.Generation <= Rules.Generation
            ? this
            : new TagManagerState(rules, DataLayer, Overrides, monitoring);
    }

    /// <summary>
    /// <paramref name="value"/> written over the current data layer. Returns this instance
    /// unchanged when the data layer does not change, which keeps the memoised
    /// <c>ConfigurationView</c> alive across writes that move nothing.
    /// </summary>
    internal TagManagerState WithWrite(string key, string? value)
    {
        DataLayerSnapshot next = DataLayer.WithWrite(key, value);
        // Returning this on no change keeps the identity Replace and the snapshot cache rely on.
        return ReferenceEquals(next, DataLayer) ? this : new TagManagerState(Rules, next, Overrides, monitoring);
    }

    /// <summary>
    /// Records an override under <paramref name="key"/>, replacing any earlier one. Returns this
    /// instance when the value is unchanged, so the memoised view survives a no-op write. The
    /// data layer is untouched.
    /// </summary>
    internal TagManagerState WithOverride(string key, string value)
    {
        // ImmutableDictionary.SetItem returns the same instance when the key already holds an
        // equal value.
        ImmutableDictionary<string, string> next = Overrides.SetItem(key, value);
        return ReferenceEquals(next, Overrides) ? this : new TagManagerState(Rules, DataLayer, next, monitoring);
    }

    internal bool TryGetOverrideBool(string key, out bool value)
    {
        // A value that does not parse as bool is reported as absent here, so the caller falls back
        // to the view.
        if (Overrides.TryGetValue(key, out string? raw) && bool.TryParse(raw, out value))
        {
            return true;
        }

        value = false;
        return false;
    }

    internal bool TryGetOverrideString(string key, out string value) => Overrides.TryGetValue(key, out value!);

    internal bool TryGetOverrideInt(string key, out int value)
    {
        if (Overrides.TryGetValue(key, out string? raw)
            && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return true;
        }

        value = 0;
        return false;
    }

    internal bool TryGetOverrideUInt(string key, out uint value)
    {
        if (Overrides.TryGetValue(key, out string? raw)
            && uint.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return true;
        }

        value = 0;
        return false;
    }
}
