namespace MiraLor.PostLoadActions;

/// <summary>
/// The end of a post-load director's wait for its document to be shown (LookUntilShownAsync): whether the
/// document was shown, or the program ended first.
/// </summary>
public sealed class ScenarioTrace
{
    public ScenarioTrace(string scenario, bool isShown)
    {
        Scenario = scenario;
        IsShown = isShown;
    }

    public string Scenario { get; }

    public bool IsShown { get; }
}
