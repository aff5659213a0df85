/*
 * Both flags are computed once, when the type initializes, and are true only on Windows 11 or
 * later.
 */
namespace QuareFen.Windows
{
	public static class FeatureSupport
	{
		public static bool IsImmersiveDarkModeSupported { get; } = WindowsVersion.IsWindows11orHigher();
		public static bool IsDwmBorderSupported { get; } = WindowsVersion.IsWindows11orHigher();
	}
}
