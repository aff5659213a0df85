/*
 * Starts an executable from a package by family name with arguments; Launch returns a uint at
 * once, while LaunchAndWaitForExit waits and returns an int.
 */
namespace QuareFen.Windows;

public interface IPackageExecutableLauncher
{
    uint Launch(string packageFamilyName, string executable, string args);

    int LaunchAndWaitForExit(string packageFamilyName, string executable, string args);
}
