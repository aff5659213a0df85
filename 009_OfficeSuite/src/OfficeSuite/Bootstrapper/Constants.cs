/*
 * Names the folder, under the temp path, where startup JIT profiles are stored.
 */
namespace OfficeSuite.Bootstrapper;

internal static class Constants
{
    public const string ProfileDirectory = "OfficeSuiteProfile";
}
