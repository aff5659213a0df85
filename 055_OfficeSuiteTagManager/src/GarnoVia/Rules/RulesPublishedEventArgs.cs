/*
 * Event data for a published snapshot; a null snapshot throws immediately.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Rules;

public sealed class RulesPublishedEventArgs(RulesSnapshot rules) : EventArgs
{
    public RulesSnapshot Rules { get; } = rules ?? throw new ArgumentNullException(nameof(rules));
}
