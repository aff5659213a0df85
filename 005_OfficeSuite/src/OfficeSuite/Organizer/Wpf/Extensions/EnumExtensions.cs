/*
 * Maps server provider enum values to display strings through two plain switch tables, one giving
 * a provider label and one a company label; any value not listed in a table yields an empty string
 * rather than an exception.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Extensions;

/// <summary>
/// Extension methods for working with enum.
/// </summary>
public static class EnumExtensions
{

    /// <summary>
    /// Returns the provider label; the Google member gives a different string here than in
    /// ToCompanyString.
    /// </summary>
    public static string ToProviderString(this ServerProviderType serverProviderType)
    {
        // Only the default branch reads this, so unlisted values, including integers cast to the
        // enum, return an empty string.
        var result = string.Empty;
        switch(serverProviderType)
        {
            case ServerProviderType.Aol:
                return "Aol";
            case ServerProviderType.Outlook:
                return "Outlook";
            case ServerProviderType.Icloud:
                return "iCloud";
            case ServerProviderType.Yahoo:
                return "Yahoo";
            case ServerProviderType.Google:
                return "Gmail";
            case ServerProviderType.WordNews:
                return "QuareFen";
            case ServerProviderType.Office365Graph:
                return "Microsoft 365";
            // Both Office365 members share one label, so callers cannot tell them apart from this
            // string.
            case ServerProviderType.Office365GraphModern:
                return "Microsoft 365";
            case ServerProviderType.Exchange:
                return "Exchange";
            default:
                return result;
        }
    }

    /// <summary>
    /// Returns the company label, which differs from ToProviderString only for Google,
    /// Office365Graph and Office365GraphModern.
    /// </summary>
    public static string ToCompanyString(this ServerProviderType serverProviderType)
    {
        var result = string.Empty;
        switch(serverProviderType)
        {
            case ServerProviderType.Aol:
                return "Aol";
            case ServerProviderType.Outlook:
                return "Outlook";
            case ServerProviderType.Icloud:
                return "iCloud";
            case ServerProviderType.Yahoo:
                return "Yahoo";
            case ServerProviderType.Google:
                return "Google";
            case ServerProviderType.WordNews:
                return "QuareFen";
            case ServerProviderType.Office365Graph:
                return "Microsoft";
            case ServerProviderType.Office365GraphModern:
                return "Microsoft";
            case ServerProviderType.Exchange:
                return "Exchange";
            default:
                return result;
        }
    }
}
