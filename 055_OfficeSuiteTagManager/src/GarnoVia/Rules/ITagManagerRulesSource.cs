/*
 * Exposes the current rules snapshot and the latest load failure, raises events for published
 * rules and failed loads, and offers two start calls.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Rules;

public interface ITagManagerRulesSource
{
    RulesSnapshot Current { get; }

    RulesLoadFailure LatestFailure { get; }

    event EventHandler<RulesPublishedEventArgs> Published;

    event EventHandler<RulesLoadFailedEventArgs> LoadFailed;

    void Start();

    void RunFirstReadIfNotStarted();
}
