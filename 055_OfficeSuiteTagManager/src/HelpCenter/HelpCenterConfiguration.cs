/*
 * Abstract base for help center links: derived classes fill in the URL properties through
 * protected setters, and the two feedback flags are fixed at construction. UseOrDefault lets a
 * derived class keep a configured URL or fall back to its own default when the configured value is
 * blank.
 */
namespace OfficeSuite.TagManager.HelpCenter;

public abstract class HelpCenterConfiguration
{
    protected const string AccountsBaseUrl = "https://accounts.quarefen.com";
    protected const string DefaultFeedbackVideoRecordUrl = "https://feedback.quarefen.com/record/request?requester-uuid=00000000-0000-0000-0000-000000000000&conversation-name=Record+your+feedback";

    protected HelpCenterConfiguration(bool isInAppFeedbackRecorderEnabled, bool showFeedbackPopOver)
    {
        IsInAppFeedbackRecorderEnabled = isInAppFeedbackRecorderEnabled;
        ShowFeedbackPopOver = showFeedbackPopOver;
    }

    public string VideoTutorialsUrl { get; protected set; }

    public string UserGuideUrl { get; protected set; }

    public string HelpCenterUrl { get; protected set; }

    public string BlogUrl { get; protected set; }

    public string ContactSupportUrl { get; protected set; }

    public string ProvideFeedbackUrl { get; protected set; }

    public string FeedbackVideoRecordUrl { get; protected set; }

    public bool IsInAppFeedbackRecorderEnabled { get; }

    public bool ShowFeedbackPopOver { get; }

    /// <summary>
    /// Returns value unless ShouldUseDefault finds it null, empty or only whitespace; for example "
    /// " gives defaultValue, while "x" is returned unchanged.
    /// </summary>
    protected string UseOrDefault(string value, string defaultValue)
    {
        if (!ShouldUseDefault(value))
        {
            return value;
        }

        return defaultValue;
    }

    protected bool ShouldUseDefault(string value)
    {
        return string.IsNullOrWhiteSpace(value);
    }
}
