namespace MiraLor.Utils;

/// <summary>
/// Tells the user that a link could not be opened: no default browser is set, or opening it
/// failed for another reason.
/// </summary>
public interface IUriOpenFailureDisplay
{
    void ShowNoDefaultBrowser();

    void ShowOpenFailed(string url, string reason);
}
