/*
 * Compiles a parsed container configuration into an immutable lookup structure. Triggers are
 * deduplicated by id, with the always trigger forced in. Variables are grouped by name into
 * candidate lists kept in file order, and both are reached through frozen dictionaries that map a
 * name or id to an array index. A collection-type variable expands its template parameter into one
 * candidate per key. NoFile and Unavailable build snapshots that have no variables but still hold
 * the always trigger. Once built, a snapshot is read concurrently, and only its regex cache, cache
 * counter and reported-message set change; the two collections are concurrent.
 */
using System.Linq;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.RegularExpressions;
using OfficeSuite.TagManager.GarnoVia.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

public sealed class RulesSnapshot
{
    /// <summary>
    /// Besides the always trigger, this id also keys the trigger indexes of snapshots built without
    /// rules.
    /// </summary>
    public const long AlwaysTriggerId = 2147479555L;

    /// <summary>
    /// Variables of this exact type are expanded from their template. Their candidates keep this
    /// type, so IgnoresTriggers is false for them, since the type is not "v".
    /// </summary>
    private const string CollectionType = "vc";

    /// <summary>
    /// Upper bound on cached patterns, enforced through cachedRegexes.
    /// </summary>
    private const int RegexCacheCapacity = 128;

    /// <summary>
    /// Bounds each match made with a cached or built expression. A slow match throws
    /// RegexMatchTimeoutException from the matching call.
    /// </summary>
    private static readonly TimeSpan RegexMatchTimeout = TimeSpan.FromMilliseconds(100);

    // The trigger indexes of a snapshot without rules, which holds only the always trigger.
    private static readonly FrozenDictionary<long, int> AlwaysOnlyTriggerIndexes =
        new Dictionary<long, int> { [AlwaysTriggerId] = 0 }.ToFrozenDictionary();

    /// <summary>
    /// Maps a variable name, compared case-sensitively, to its group's position in candidates.
    /// </summary>
    private readonly FrozenDictionary<string, int> variableIndexes;

    // The variables sharing each name, in file order.
    private readonly ImmutableArray<ImmutableArray<RuleVariable>> candidates;

    /// <summary>
    /// Maps a trigger id to its position in triggers.
    /// </summary>
    private readonly FrozenDictionary<long, int> triggerIndexes;

    // One trigger per distinct id, the last occurrence of an id winning.
    private readonly ImmutableArray<RuleTrigger> triggers;

    // Regular expressions keyed by their pattern, filled lazily and shared by every reader of the
    // snapshot. A failed pattern is cached as null.
    private readonly ConcurrentDictionary<string, Regex> regexes =
        new(StringComparer.Ordinal);

    // How many patterns the cache currently holds, managed with Interlocked. Patterns past the
    // capacity are still compiled and returned, but not cached.
    private int cachedRegexes;

    // The messages already reported, so each is reported once per snapshot.
    private readonly ConcurrentDictionary<string, bool> reportedMessages =
        new(StringComparer.Ordinal);

    private RulesSnapshot(
        long generation,
        long containerVersionId,
        RulesOrigin origin,
        FrozenDictionary<string, int> variableIndexes,
        ImmutableArray<ImmutableArray<RuleVariable>> candidates,
        FrozenDictionary<long, int> triggerIndexes,
        ImmutableArray<RuleTrigger> triggers)
    {
        Generation = generation;
        ContainerVersionId = containerVersionId;
        Origin = origin;
        this.variableIndexes = variableIndexes;
        this.candidates = candidates;
        this.triggerIndexes = triggerIndexes;
        this.triggers = triggers;
        // Each group is created together with its first candidate, so variable[0] always exists
        // and names the group.
        VariableNamesInFileOrder = candidates.Select(variable => variable[0].Name).ToImmutableArray();
    }

    public long Generation { get; }

    public long ContainerVersionId { get; }

    public RulesOrigin Origin { get; }

    internal int VariableCount => candidates.Length;

    internal int TriggerCount => triggers.Length;

    internal ImmutableArray<string> VariableNamesInFileOrder { get; }

    public static RulesSnapshot Compile(
        TagManagerConfigJson json,
        long generation,
        ITagManagerLogger logger)
    {
        ArgumentNullException.ThrowIfNull(json);
        ArgumentNullException.ThrowIfNull(logger);

        // A fresh log per compile, so duplicate suppression lasts for this compile only.
        var log = new CompileLog(logger, json.ContainerVersionId);

        // Keyed by id, so a later trigger with the same id replaces an earlier one.
        var triggerById = new Dictionary<long, RuleTrigger>();
        // Elements skips null triggers and logs each one; a null list yields none.
        foreach (OfficeSuite.TagManager.GarnoVia.Types.Trigger trigger in Elements(json.Trigger, log, "a null trigger"))
        {
            triggerById[trigger.Id] = CompileTrigger(trigger, log);
        }

        // The always trigger, which replaces any container trigger with the same id.
        triggerById[AlwaysTriggerId] = RuleTrigger.Always;

        var variableIndexes = new Dictionary<string, int>(StringComparer.Ordinal);
        var candidates = new List<ImmutableArray<RuleVariable>.Builder>();
        foreach (OfficeSuite.TagManager.GarnoVia.Types.Variable variable in Elements(json.Variable, log, "a null variable"))
        {
            // The type comparison is exact and case-sensitive.
            if (variable.Type == CollectionType)
            {
                // Collections are expanded even without a name, because their variable names come
                // from the template's keys.
                AddCollection(variable, variableIndexes, candidates, log);
            }
            else if (variable.Name == null)
            {
                // A nameless non-collection variable is dropped, since it could not be looked up.
                log.Skipped("a variable without a name");
            }
            else
            {
                // A repeated name is appended to the existing group, not replaced. Two variables
                // named "x" give one group holding both in file order.
                AddCandidate(
                    new RuleVariable(
                        variable.Name,
                        collectionName: null,
                        variable.Type,
                        CompileParameters(variable.Parameters, log, "a null parameter of variable " + variable.Name),
                        CompileTriggerIds(variable.EnablingTriggers),
                        CompileTriggerIds(variable.DisablingTriggers)),
                    variableIndexes,
                    candidates);
            }
        }

        return new RulesSnapshot(
            generation,
            json.ContainerVersionId,
            RulesOrigin.File,
            variableIndexes.ToFrozenDictionary(StringComparer.Ordinal),
            candidates.Select(builder => builder.ToImmutable()).ToImmutableArray(),
            triggerById.Keys.Select((id, index) => new KeyValuePair<long, int>(id, index)).ToFrozenDictionary(),
            triggerById.Values.ToImmutableArray());
    }

    public static RulesSnapshot NoFile(long generation) => WithoutRules(generation, RulesOrigin.NoFile);

    public static RulesSnapshot Unavailable(long generation) =>
        WithoutRules(generation, RulesOrigin.Unavailable);

    /// <summary>
    /// False for unknown names; the lookup is case-sensitive.
    /// </summary>
    internal bool TryGetVariable(string name, out int index) => variableIndexes.TryGetValue(name, out index);

    /// <summary>
    /// The index must come from TryGetVariable; any other value can fall out of range and throw.
    /// </summary>
    internal ImmutableArray<RuleVariable> Candidates(int index) => candidates[index];

    internal bool TryGetTrigger(long id, out int index) => triggerIndexes.TryGetValue(id, out index);

    internal RuleTrigger TriggerAt(int index) => triggers[index];

    /// <summary>
    /// True only for the first call with a given message, across all threads reading this snapshot.
    /// </summary>
    internal bool FirstReport(string message) => reportedMessages.TryAdd(message, true);

    /// <summary>
    /// Returns the cached expression when the pattern was seen before, even when that cached value
    /// is null. Otherwise it builds the expression and tries to cache it. Two threads missing on
    /// the same pattern both build it; the one whose TryAdd fails still returns its own instance,
    /// so callers may get different Regex objects for one pattern. Once the cache holds 128
    /// patterns, a new pattern is rebuilt on every call.
    /// </summary>
    internal Regex? GetRegex(string pattern)
    {
        if (regexes.TryGetValue(pattern, out Regex? cached))
        {
            return cached;
        }

        Regex? regex = BuildRegex(pattern);

        // A published snapshot is read by any number of macros at once, so the counter is managed
        // with Interlocked. The decrement after a refused add keeps the cache bounded.
        if (Interlocked.Increment(ref cachedRegexes) <= RegexCacheCapacity
            && regexes.TryAdd(pattern, regex))
        {
            return regex;
        }

        // Also reached when another thread cached the same pattern first. The count then returns
        // to its earlier value, because this thread's increment never produced an entry.
        Interlocked.Decrement(ref cachedRegexes);
        return regex;
    }

    /// <summary>
    /// The options make "abc" match "ABC" without depending on the current culture.
    /// </summary>
    private static Regex? BuildRegex(string pattern)
    {
        try
        {
            return new Regex(
                pattern,
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant,
                RegexMatchTimeout);
        }
        catch (ArgumentException)
        {
            // An invalid pattern yields no regular expression.
            return null;
        }
    }

    /// <summary>
    /// Version 0 and an empty variable map: every variable lookup fails, and only the always
    /// trigger resolves.
    /// </summary>
    private static RulesSnapshot WithoutRules(long generation, RulesOrigin origin) => new(
        generation,
        containerVersionId: 0,
        origin,
        FrozenDictionary<string, int>.Empty,
        ImmutableArray<ImmutableArray<RuleVariable>>.Empty,
        AlwaysOnlyTriggerIndexes,
        ImmutableArray.Create(RuleTrigger.Always));

    /// <summary>
    /// The template must be the first non-null parameter, and its value must be a JSON object of
    /// string values. Example: {"a":"1","b":"2"} adds candidates "a" and "b", each with a single
    /// "value" parameter, and both share the collection's trigger lists.
    /// </summary>
    private static void AddCollection(
        OfficeSuite.TagManager.GarnoVia.Types.Variable collection,
        Dictionary<string, int> variableIndexes,
        List<ImmutableArray<RuleVariable>.Builder> candidates,
        CompileLog log)
    {
        try
        {
            // Elements is lazy, so First stops at the first non-null parameter and only null
            // parameters ahead of it are logged. An empty list makes First throw, and the catch
            // below then skips the whole collection.
            OfficeSuite.TagManager.GarnoVia.Types.Parameter template =
                Elements(collection.Parameters, log, "a null parameter of collection " + collection.Name).First();

            // A mismatch is only reported; the first parameter's value is still deserialized as
            // the template.
            if (template.Key != "collection"
                || template.Type != "template")
            {
                log.Noticed($"{collection} starts with the parameter {template.Key} of type {template.Type}, not the collection template");
            }

            var values = JsonSerializer.Deserialize(
                template.Value,
                TagManagerJsonContext.Default.DictionaryStringString)!;

            foreach (KeyValuePair<string, string?> pair in values)
            {
                AddCandidate(
                    new RuleVariable(
                        pair.Key,
                        collection.Name,
                        CollectionType,
                        ImmutableArray.Create(new RuleParameter("value", pair.Value)),
                        CompileTriggerIds(collection.EnablingTriggers),
                        CompileTriggerIds(collection.DisablingTriggers)),
                    variableIndexes,
                    candidates);
            }
        }
        catch (Exception ex)
        {
            log.Failed($"Failed to add variable {collection}", ex);
        }
    }

    private static void AddCandidate(
        RuleVariable candidate,
        Dictionary<string, int> variableIndexes,
        List<ImmutableArray<RuleVariable>.Builder> candidates)
    {
        // Indexes follow the first appearance of each name, which is what VariableNamesInFileOrder
        // relies on.
        if (!variableIndexes.TryGetValue(candidate.Name, out int index))
        {
            index = candidates.Count;
            variableIndexes.Add(candidate.Name, index);
            candidates.Add(ImmutableArray.CreateBuilder<RuleVariable>());
        }

        candidates[index].Add(candidate);
    }

    private static RuleTrigger CompileTrigger(
        OfficeSuite.TagManager.GarnoVia.Types.Trigger trigger,
        CompileLog log)
    {
        ImmutableArray<RuleFilter>.Builder filters = ImmutableArray.CreateBuilder<RuleFilter>();
        bool hasNullFilter = false;

        // A null filter list compiles to a trigger with no filters and no null-filter mark.
        foreach (OfficeSuite.TagManager.GarnoVia.Types.Filter? filter in trigger.Filters ?? [])
        {
            if (filter == null)
            {
                // The null filter is dropped but remembered in HasNullFilter, so the trigger
                // differs from one that simply has no filters.
                hasNullFilter = true;
                log.Noticed($"Trigger {trigger.Id} has a null filter, so what it gates reads as not found");
                continue;
            }

            filters.Add(new RuleFilter(
                filter.Type,
                CompileParameters(filter.Parameters, log, $"a null parameter of a filter of trigger {trigger.Id}")));
        }

        return new RuleTrigger(trigger.Id, filters.ToImmutable(), hasNullFilter);
    }

    private static ImmutableArray<RuleParameter> CompileParameters(
        List<OfficeSuite.TagManager.GarnoVia.Types.Parameter>? parameters,
        CompileLog log,
        string nullElement)
    {
        return Elements(parameters, log, nullElement)
            .Select(parameter => new RuleParameter(parameter.Key, parameter.Value))
            .ToImmutableArray();
    }

    /// <summary>
    /// Copies the ids in order, duplicates included; a null list becomes empty.
    /// </summary>
    private static ImmutableArray<long> CompileTriggerIds(List<long>? ids) =>
        ids?.ToImmutableArray() ?? ImmutableArray<long>.Empty;

    /// <summary>
    /// Yields the non-null elements lazily and logs each skipped null only as enumeration reaches
    /// it. A null list yields nothing and logs nothing.
    /// </summary>
    private static IEnumerable<T> Elements<T>(List<T>? elements, CompileLog log, string nullElement)
        where T : class
    {
        if (elements == null)
        {
            yield break;
        }

        foreach (T? element in elements)
        {
            if (element == null)
            {
                log.Skipped(nullElement);
                continue;
            }

            yield return element;
        }
    }

    // Logs what the compile finds amiss, each message once, with the container version.
    private sealed class CompileLog(ITagManagerLogger logger, long containerVersionId)
    {
        /// <summary>
        /// Holds every message already logged by this compile, so repeated findings, such as many
        /// null parameters of one variable, log once.
        /// </summary>
        private readonly HashSet<string> logged = new(StringComparer.Ordinal);

        internal void Skipped(string element) => Noticed("Skipped " + element);

        internal void Noticed(string finding)
        {
            string message = $"{finding}. Container version: {containerVersionId}";

            if (logged.Add(message))
            {
                logger.LogInfo(message);
            }
        }

        internal void Failed(string message, Exception exception) => logger.LogError(message, exception);
    }
}
