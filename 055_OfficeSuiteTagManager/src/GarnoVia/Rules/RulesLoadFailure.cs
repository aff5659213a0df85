/*
 * Records a failed rules load by kind, cause and sequence; a null cause throws immediately.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Rules;

public sealed class RulesLoadFailure(RulesLoadFailureKind kind, Exception exception, long sequence)
{
    public RulesLoadFailureKind Kind => kind;

    public Exception Exception { get; } = exception ?? throw new ArgumentNullException(nameof(exception));

    public long Sequence => sequence;
}
