namespace MiraLor.Utils;

public static class BuildTypeExtensions
{
    /// <summary>
    /// Any value without its own case, including undefined casts, is named "Production".
    /// </summary>
    public static string Stringify(this BuildType type)
    {
        switch (type)
        {
            case BuildType.Production:
            return "Production";
            case BuildType.Test:
            return "Test";
            case BuildType.Night:
            return "Night";
            case BuildType.Experimental:
            return "Experimental";
            default:
            return "Production";
        }
    }
}
