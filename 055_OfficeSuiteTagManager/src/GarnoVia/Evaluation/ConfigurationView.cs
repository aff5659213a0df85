/*
 * Resolves variable names to strings for one rules snapshot and one data layer snapshot. Evaluate
 * enters the name in an EvaluationFrame, and ReadDeclared chooses between the data layer value and
 * the rule candidates. Candidates are chosen by their enabling and disabling triggers, and trigger
 * filters can read further variables through macro arguments. Variable answers are memoized per
 * variable index and trigger answers per trigger index, each with a compare-exchange, so the first
 * stored answer wins when reads race. A tainted frame, from a cycle, nesting too deep or a broken
 * trigger, keeps its answers out of both memos. Report forwards a message to monitoring only when
 * rules.FirstReport returns true for it.
 */
using OfficeSuite.TagManager.GarnoVia.Rules;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace OfficeSuite.TagManager.GarnoVia.Evaluation;

/// <summary>
/// Reads the variables of a rules snapshot against a data layer snapshot,
/// evaluating the variables' triggers and memoizing the answers of variables
/// and triggers for the life of the view.
/// </summary>
internal sealed partial class ConfigurationView
{
    private const int TriggerNotEvaluated = 0;
    private const int TriggerFalse = 1;
    private const int TriggerTrue = 2;
    private const int TriggerHeightShift = 2;

    private readonly RulesSnapshot rules;
    private readonly DataLayerSnapshot dataLayer;
    private readonly ITagManagerMonitoring monitoring;
    /// <summary>
    /// One slot per variable index, null until an untainted evaluation stores its answer.
    /// </summary>
    private readonly VariableAnswer?[] variableMemo;
    private readonly int[] triggerMemo; // trigger height << 2 | result, 0 unanswered
    /// <summary>
    /// The method group is converted to a delegate once here, so each filter evaluation reuses it
    /// instead of allocating a new one.
    /// </summary>
    private readonly System.Func<string, string, bool> matchesRegex;

    internal ConfigurationView(RulesSnapshot rules, DataLayerSnapshot dataLayer, ITagManagerMonitoring monitoring)
    {
        this.rules = rules ?? throw new ArgumentNullException(nameof(rules));
        this.dataLayer = dataLayer ?? throw new ArgumentNullException(nameof(dataLayer));
        this.monitoring = monitoring ?? throw new ArgumentNullException(nameof(monitoring));
        // Sized by the snapshot's variable and trigger counts, so indexes handed out by the same
        // snapshot address them directly.
        variableMemo = new VariableAnswer[rules.VariableCount];
        triggerMemo = new int[rules.TriggerCount];
        matchesRegex = MatchesRegex;
    }

    internal string Read(string name) => Read(name, null);

    /// <summary>
    /// Reads a variable; when several candidates of that name answered, their
    /// descriptions are added to conflicts.
    /// </summary>
    internal string Read(string name, List<string>? conflicts)
    {
        string value = ReadAnswer(name, out VariableAnswer answer);

        // A null list skips conflict collection; the single-argument Read passes null.
        if (conflicts is not null && answer is not null && !answer.Conflicts.IsEmpty)
        {
            conflicts.AddRange(answer.Conflicts);
        }

        return value;
    }

    internal bool TryGetBool(string key, out bool value)
    {
        if (TryGetString(key, out string? text) && bool.TryParse(text, out value))
        {
            return true;
        }

        value = false;
        return false;
    }

    internal bool TryGetString(string key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? value)
    {
        string text = ReadAnswer(key, out VariableAnswer answer);
        // The conflict warning is built once in Evaluate and handed to Report on every typed read;
        // Report decides whether it reaches monitoring.
        string? warning = answer?.ConflictWarning;
        if (warning is not null)
        {
            Report(warning);
        }

        // An empty answer counts as absent, so a variable holding an empty string makes every
        // typed getter return false with its default value.
        if (string.IsNullOrEmpty(text))
        {
            value = null;
            return false;
        }

        value = text;
        return true;
    }

    internal bool TryGetInt(string key, out int value)
    {
        // Invariant culture keeps parsing independent of the user's locale; NumberStyles.Integer
        // allows surrounding white space and a leading sign, so " -5 " parses to -5 while "1,000"
        // fails and gives 0.
        if (TryGetString(key, out string? text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return true;
        }

        value = 0;
        return false;
    }

    internal bool TryGetUInt(string key, out uint value)
    {
        if (TryGetString(key, out string? text) && uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return true;
        }

        value = 0u;
        return false;
    }

    internal bool TryGetVersion(string key, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out System.Version? value)
    {
        if (TryGetString(key, out string? text) && System.Version.TryParse(text, out value))
        {
            return true;
        }

        value = null;
        return false;
    }

    internal void Report(string message)
    {
        if (rules.FirstReport(message))
        {
            monitoring.SendWarning(message);
        }
    }

    private VariableAnswer Evaluate(string name, int index, EvaluationFrame frame)
    {
        // A name already on the frame, or a frame at MaxDepth, is refused; the empty NotFound
        // answer is returned and never memoized.
        if (!frame.TryEnter(name))
        {
            ReportRefused(name, frame);
            return VariableAnswer.NotFound;
        }

        string value = ReadDeclared(name, index, frame, out ImmutableArray<string> conflicts);
        // Leave runs whatever the read returned, so the frame's depth stays balanced for the
        // enclosing evaluation.
        int height = frame.Leave();
        // Taint is never cleared, so once any read in this frame has failed, this and every later
        // evaluation in the frame returns NotFound without storing anything.
        if (frame.Tainted)
        {
            return VariableAnswer.NotFound;
        }

        string? conflictWarning = conflicts.IsEmpty ? null
            : $"conflict for {name} in {string.Join(", ", conflicts)}. Container version: {rules.ContainerVersionId}";
        VariableAnswer fresh = new(value, height, conflicts, conflictWarning);
        // If another thread stored an answer first, that stored answer is returned and this one is
        // discarded, so all readers share one answer.
        return Interlocked.CompareExchange(ref variableMemo[index], fresh, null) ?? fresh;
    }

    private void ReportRefused(string name, EvaluationFrame frame)
    {
        IReadOnlyList<string>? cycle = frame.CycleThrough(name);
        // CycleThrough finds the name only when it is already on the frame; otherwise the refusal
        // came from the depth limit.
        Report(cycle is not null
            ? $"cycle through {string.Join(", ", cycle)}. Container version: {rules.ContainerVersionId}"
            : $"{name} is nested more than {EvaluationFrame.MaxDepth} variables deep. Container version: {rules.ContainerVersionId}");
    }

    private string ReadUndeclared(string name)
    {
        if (!dataLayer.TryGetValue(name, out string? written))
        {
            return string.Empty;
        }

        // A name present with a null value goes to Failsafe, which reports and returns null,
        // ending as an empty string.
        return written ?? Failsafe(name) ?? string.Empty;
    }

    private string ReadDeclared(string name, int index, EvaluationFrame frame, out ImmutableArray<string> conflicts)
    {
        ImmutableArray<RuleVariable> candidates = rules.Candidates(index);
        if (!dataLayer.TryGetValue(name, out string? written))
        {
            return ReadCandidates(name, candidates, frame, out conflicts);
        }

        conflicts = ImmutableArray<string>.Empty;
        // With a data layer value, only the first candidate is read; extra candidates are reported
        // but not listed as conflicts.
        if (candidates.Length > 1)
        {
            Report($"{name} has more vars. Container version: {rules.ContainerVersionId}");
        }

        // Requires at least one candidate for a declared index.
        return ReadPinned(name, candidates[0], written, frame) ?? string.Empty;
    }

    /// <summary>
    /// With nothing written for the name, the first candidate whose triggers
    /// pass gives the answer. Every further passing candidate, followed by the
    /// first one, is listed as a conflict.
    /// </summary>
    private string ReadCandidates(string name, ImmutableArray<RuleVariable> candidates, EvaluationFrame frame, out ImmutableArray<string> conflicts)
    {
        string? answer = null;
        RuleVariable? first = null;
        ImmutableArray<string>.Builder? chosen = null;

        // All candidates are checked even after a match, so later candidates' triggers are still
        // evaluated and can report or taint the frame. With passing candidates A, B and C the
        // answer is A's value and the conflicts are B, C, A; with only A passing there are none.
        foreach (RuleVariable candidate in candidates)
        {
            if (candidate.IgnoresTriggers || PassesTriggers(name, candidate, pinned: false, frame))
            {
                if (first is null)
                {
                    first = candidate;
                    answer = ValueOf(candidate, frame);
                }
                else
                {
                    (chosen ??= ImmutableArray.CreateBuilder<string>()).Add(candidate.Description);
                }
            }
        }

        if (chosen is null)
        {
            conflicts = ImmutableArray<string>.Empty;
        }
        else
        {
            chosen.Add(first!.Description);
            conflicts = chosen.ToImmutable();
        }

        return answer ?? string.Empty;
    }

    /// <summary>
    /// For a name present in the data layer only the first candidate counts:
    /// when its triggers pass, the data layer value takes priority over the
    /// candidate's own value.
    /// </summary>
    private string? ReadPinned(string name, RuleVariable first, string? written, EvaluationFrame frame)
    {
        if (first.IgnoresTriggers)
        {
            // With triggers ignored, the data layer value wins and the candidate's own value is
            // used only when the written value is null.
            return written ?? ValueOf(first, frame);
        }

        if (!PassesTriggers(name, first, pinned: true, frame))
        {
            // Failing triggers give null, which ReadDeclared turns into an empty string even
            // though the data layer holds a value.
            return null;
        }

        return written ?? ValueOf(first, frame);
    }

    /// <summary>
    /// A candidate passes when no disabling trigger and at least one enabling
    /// trigger is true. A pinned candidate without enabling triggers is always
    /// enabled.
    /// </summary>
    private bool PassesTriggers(string name, RuleVariable candidate, bool pinned, EvaluationFrame frame)
    {
        // Both lists are evaluated even when a disabling trigger is already true, so reports and
        // taint from the enabling triggers still happen.
        bool disabled = AnyTriggerTrue(name, "disabling", candidate.DisablingTriggers, frame);
        // Only pinned candidates get AlwaysEnabled; an unpinned candidate with no enabling
        // triggers never passes, because AnyTriggerTrue over an empty list is false.
        ImmutableArray<long> enabling = pinned && candidate.EnablingTriggers.IsEmpty
            ? AlwaysEnabled : candidate.EnablingTriggers;
        bool enabled = AnyTriggerTrue(name, "enabling", enabling, frame);
        return !disabled && enabled;
    }

    private bool AnyTriggerTrue(string name, string role, ImmutableArray<long> ids, EvaluationFrame frame)
    {
        foreach (long id in ids)
        {
            // An unknown trigger id is reported and skipped without tainting the frame.
            if (!rules.TryGetTrigger(id, out int index))
            {
                Report($"{name} {role} trigger {id} is null. Container version: {rules.ContainerVersionId}");
                continue;
            }

            // The first true trigger ends the loop, so triggers after it in the list are not
            // evaluated.
            if (IsTriggerTrue(index, frame))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Whether all filters of a trigger hold. The answer is memoized together
    /// with the nesting height its evaluation needed, and reused only where
    /// that height still fits in the frame.
    /// </summary>
    private bool IsTriggerTrue(int index, EvaluationFrame frame)
    {
        int memo = Volatile.Read(ref triggerMemo[index]);
        if (memo != 0)
        {
            int height = memo >> 2;
            // A memoized answer is reused only if its height fits above the current depth. At
            // depth 60, a height of 5 would reach 65, past MaxDepth 64, so the trigger is
            // evaluated again and meets the depth limit as a fresh evaluation would.
            if (frame.Fits(height))
            {
                // Reach records the memoized height as if the trigger had been evaluated here, so
                // the enclosing variable's height stays correct.
                frame.Reach(height);
                return (memo & 2) != 0;
            }
        }

        RuleTrigger trigger = rules.TriggerAt(index);
        if (trigger.HasNullFilter)
        {
            Refuse($"trigger {trigger.Id} has a null filter", frame);
            return false;
        }

        // Needs a variable entered on the frame. The measurement separates this trigger's reach
        // from what the enclosing variable had reached before, and EndMeasure keeps the larger of
        // the two.
        int mark = frame.StartMeasure();
        bool isTrue = true;
        foreach (RuleFilter filter in trigger.Filters)
        {
            if (!IsTrue(trigger, filter, frame))
            {
                isTrue = false;
                break;
            }
        }

        int newHeight = frame.EndMeasure(mark);
        if (frame.Tainted)
        {
            return false;
        }

        // A true trigger whose filters read variables two levels down stores 2 << 2 | 2 = 10;
        // height 0 and false store 1, so a stored memo is never 0.
        int outcome = newHeight << TriggerHeightShift | (isTrue ? TriggerTrue : TriggerFalse);
        int stored = Interlocked.CompareExchange(ref triggerMemo[index], outcome, TriggerNotEvaluated);
        // If another thread stored first, its outcome is returned, so every reader agrees with the
        // memo.
        return ((stored == TriggerNotEvaluated ? outcome : stored) & TriggerTrue) != 0;
    }

    private bool IsTrue(RuleTrigger trigger, RuleFilter filter, EvaluationFrame frame)
    {
        try
        {
            // The second operand is resolved only when the first succeeded, and the filter runs
            // only when both did.
            return TryResolveOperand(trigger, filter, "arg0", frame, out string? first)
                && TryResolveOperand(trigger, filter, "arg1", frame, out string? second)
                && filter.Evaluate(first, second, filter.Flag("negate"), matchesRegex);
        }
        catch (RegexMatchTimeoutException timeout)
        {
            Refuse("MATCH_REGEX " + timeout.Pattern + " timed out", frame);
            return false;
        }
    }

    private bool TryResolveOperand(RuleTrigger trigger, RuleFilter filter, string key, EvaluationFrame frame, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? operand)
    {
        // Reading a macro can taint the frame; that is checked first, so a tainted read returns
        // false without adding a missing-argument refusal.
        operand = Resolve(filter.Argument(key), frame);
        if (frame.Tainted)
        {
            return false;
        }

        if (operand is null)
        {
            Refuse($"trigger {trigger.Id} has a filter without {key}", frame);
            return false;
        }

        return true;
    }

    private void Refuse(string problem, EvaluationFrame frame)
    {
        // Only the first problem in a frame is reported; later refusals only keep the frame
        // tainted.
        if (!frame.Tainted)
        {
            Report($"{problem}. Container version: {rules.ContainerVersionId}");
        }

        frame.Taint();
    }

    /// <summary>
    /// A pattern the rules cannot provide a regex for never matches.
    /// </summary>
    private bool MatchesRegex(string input, string pattern)
    {
        Regex? regex = rules.GetRegex(pattern);
        // A RegexMatchTimeoutException from IsMatch propagates to IsTrue, which turns it into a
        // refusal.
        return regex is not null && regex.IsMatch(input);
    }

    /// <summary>
    /// A literal argument gives its text, a macro argument the value of the
    /// variable it names, any other kind null.
    /// </summary>
    private string? Resolve(RuleArgument argument, EvaluationFrame frame)
    {
        switch (argument.Kind)
        {
            case RuleArgumentKind.Literal:
                return argument.Text;
            case RuleArgumentKind.Macro:
                return ReadNested(argument.Text, frame);
            default:
                // Null from other kinds is refused by TryResolveOperand as a missing argument.
                return null;
        }
    }

    /// <summary>
    /// The value of a candidate: a name parameter naming another variable is
    /// read through that variable, otherwise the value parameter, then the
    /// collection parameter, then the default value when it is enabled.
    /// </summary>
    private string? ValueOf(RuleVariable candidate, EvaluationFrame frame)
    {
        string? name = candidate.Parameter("name");
        // A name parameter equal to the candidate's own name is ignored, so the candidate does not
        // read itself through it; the comparison is ordinal.
        if (!string.IsNullOrEmpty(name) && !name.Equals(candidate.Name))
        {
            return ReadNested(name, frame);
        }

        string? value = candidate.Parameter("value");
        // A value parameter wins even when empty, unlike collection, which must be non-empty.
        if (value is not null)
        {
            return value;
        }

        string? collection = candidate.Parameter("collection");
        if (!string.IsNullOrEmpty(collection))
        {
            return collection;
        }

        // setDefaultValue must be exactly "true"; "True" or a missing parameter falls to Failsafe,
        // which reports and gives null.
        if (!string.Equals(candidate.Parameter("setDefaultValue"), "true"))
        {
            return Failsafe(candidate.Name);
        }

        return candidate.Parameter("defaultValue");
    }

    private string? Failsafe(string name)
    {
        Report($"{name} without default value and value, failsafe: . Container version: {rules.ContainerVersionId}");
        return null;
    }

    /// <summary>
    /// Holds only RulesSnapshot.AlwaysTriggerId, used for pinned candidates without enabling
    /// triggers.
    /// </summary>
    private static readonly ImmutableArray<long> AlwaysEnabled = ImmutableArray.Create(RulesSnapshot.AlwaysTriggerId);

    private sealed record VariableAnswer(string Value, int Height, ImmutableArray<string> Conflicts, string? ConflictWarning)
    {
        /// <summary>
        /// Height 0 and no conflicts; returned for refused or tainted evaluations and never stored.
        /// </summary>
        internal static readonly VariableAnswer NotFound = new(string.Empty, 0, ImmutableArray<string>.Empty, null);
    }
}
