/*
 * Event data for one load failure; a null failure throws at construction.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Rules;

public sealed class RulesLoadFailedEventArgs(RulesLoadFailure failure) : EventArgs
{
    public RulesLoadFailure Failure { get; } =
        failure ?? throw new ArgumentNullException(nameof(failure));
}
