// Polyfill: the static Clamp and Hypot of double in newer .NET, which .NET Framework 4.8 lacks.
namespace System
{
    internal static class DoublePolyfills
    {
        extension(double)
        {
            public static double Clamp(double value, double min, double max) =>
                value < min ? min : value > max ? max : value;

            public static double Hypot(double x, double y) => Math.Sqrt((x * x) + (y * y));
        }
    }
}
