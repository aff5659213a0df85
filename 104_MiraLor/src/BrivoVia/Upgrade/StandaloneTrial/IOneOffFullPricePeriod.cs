namespace MiraLor.BrivoVia.Upgrade.StandaloneTrial;

/// <summary>
/// Predicate over the currently-active InApp. Answers "does this InApp's full-price
/// one-off period apply right now?".
/// </summary>
public interface IOneOffFullPricePeriod
{
    /// <summary>
    /// Takes the InApp identifier to test against the current time.
    /// </summary>
    bool IsNowFor(string inApp);
}
