/*
 * Exposes app version, Windows version, device manufacturer, model and build number, all as
 * strings.
 */
namespace QuareFen.Windows.Device;

public interface IEnvironmentInfo
{
    string AppVersion { get; }
    string WindowsVersion { get; }
    string Manufacturer { get; }
    string Model { get; }
    string BuildNumber { get; }
}
