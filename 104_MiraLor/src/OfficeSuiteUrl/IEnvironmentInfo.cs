/*
 * Read-only contract exposing the app version, Windows version, device manufacturer, model and
 * build number as strings.
 */
namespace MiraLor.OfficeSuiteUrl;

public interface IEnvironmentInfo
{
    string AppVersion { get; }

    string WindowsVersion { get; }

    string Manufacturer { get; }

    string Model { get; }

    string BuildNumber { get; }
}
