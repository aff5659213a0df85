/*
 * Dialog settings: whether to display the dialog, a frequency period in minutes, and a maximum
 * view count.
 */
namespace OfficeSuite.TagManager.GoPremium;

public class GoPremiumConfiguration
{
    public GoPremiumConfiguration(
        bool displayDialog,
        int frequencyPeriodInMinutes,
        int maxViews)
    {
        DisplayDialog = displayDialog;
        FrequencyPeriodInMinutes = frequencyPeriodInMinutes;
        MaxViews = maxViews;
    }

    public bool DisplayDialog { get; set; }

    public int FrequencyPeriodInMinutes { get; set; }

    public int MaxViews { get; set; }

    /// <summary>
    /// The defaults are shared static instances with public setters, so changing a property on one
    /// affects every caller of it; DefaultPdfExtra differs only by displaying the dialog.
    /// </summary>
    public static GoPremiumConfiguration Default { get; } = new(false, 0, 0);

    public static GoPremiumConfiguration DefaultPdfExtra { get; } = new(true, 0, 0);
}
