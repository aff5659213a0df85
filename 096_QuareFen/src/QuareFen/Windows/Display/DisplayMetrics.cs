#nullable enable

using Windows.Win32;
using Windows.Win32.UI.WindowsAndMessaging;

namespace QuareFen.Windows.Display;

/// <summary>
/// Provides access to display and scaling metric values such as screen size and <abbr
/// title="Dots-Per-Inch">DPI</abbr>.
/// </summary>
public static class DisplayMetrics
{
    /// <summary>
    /// <abbr title="Dots-Per-Inch">DPI</abbr> at 100% scaling.
    /// </summary>
    public const int DeviceIndependentDpi = 96;

    /// <summary>
    /// Gets the device coordinate resolution, or DPI (dots-per-inch) of the system.
    /// </summary>
    public static int Dpi => unchecked((int)PInvoke.GetDpiForSystem());

    /// <summary>
    /// Gets the width (in <em>device-independent</em> pixels) of the primary display.
    /// </summary>
    public static int PrimaryScreenWidth
        => ToDeviceIndependent(PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_CXSCREEN), Dpi);

    /// <summary>
    /// Gets the height (in <em>device-independent</em> pixels) of the primary screen.
    /// </summary>
    public static int PrimaryScreenHeight
        => ToDeviceIndependent(PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_CYSCREEN), Dpi);

    /// <summary>
    /// Converts a pixel value to the form independent of device and system configuration.
    /// </summary>
    /// <param name="physicalPixels">The amount of physical display pixels.</param>
    /// <param name="dpi">The display resolution, in <abbr title="Dots-Per-Inch">DPI</abbr>.</param>
    /// <returns>A new, converted value.</returns>
    /// <remarks>The method returns the original value, when conversion is not possible.</remarks>
    public static int ToDeviceIndependent(int physicalPixels, int dpi)
    {
        // Example: 2560 physical pixels at 192 DPI gives 2560*96/192 = 1280. Integer division
        // truncates. A DPI of zero or less returns the input unchanged instead of dividing by
        // zero.
        return (dpi > 0) ? physicalPixels * DeviceIndependentDpi / dpi : physicalPixels;
    }
}
