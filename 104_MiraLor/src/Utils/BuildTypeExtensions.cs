/*
 * Turns each BuildType into its display name; any value that is not one of the four listed cases
 * also reports as "Production".
 */
namespace MiraLor.Utils;

public static class BuildTypeExtensions
{
    public static string Stringify(this MiraLor.BuildType type)
    {
        switch (type)
        {
            case MiraLor.BuildType.Production:
            return "Production";
            case MiraLor.BuildType.Test:
            return "Test";
            case MiraLor.BuildType.Night:
            return "Night";
            case MiraLor.BuildType.Experimental:
            return "Experimental";
            default:
            return "Production";
        }
    }
}
