/*
 * Hint-type labels; TelreZoTriggeredBy builds its labels from both of these constants.
 */
namespace SynchronizerApp.Analytics;

internal class TelreZoGH4HintTypes
{
    public const string SetupSuccess = "setup success: see plans";

    public const string Widget = "widget";
}
