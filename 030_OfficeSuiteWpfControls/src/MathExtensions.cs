namespace System
{
    /// <summary>
    /// Range checks on numbers (both bounds count as inside) and the sign of a number.
    /// </summary>
    public static class MathExtensions
    {
        public static bool IsBetween(this double value, double min, double max) => value >= min && value <= max;

        public static bool IsBetween(this int value, int min, int max) => value >= min && value <= max;

        public static double Clamp(this double value, double min, double max) => value < min ? min : value > max ? max : value;

        public static float Clamp(this float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static decimal Clamp(this decimal value, decimal min, decimal max) => value < min ? min : value > max ? max : value;

        public static int Clamp(this int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static int Sign(this double value) => Math.Sign(value);
    }
}
