// Polyfill: the static IsWindowsVersionAtLeast of OperatingSystem in newer .NET, which .NET Framework 4.8 lacks.
namespace System
{
    internal static class OperatingSystemPolyfills
    {
        extension(OperatingSystem)
        {
            public static bool IsWindowsVersionAtLeast(int major, int minor = 0, int build = 0, int revision = 0) =>
                Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(major, minor, build, revision);
        }
    }
}
