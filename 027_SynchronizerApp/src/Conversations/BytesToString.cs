using System;

namespace SynchronizerApp.Conversations
{
    /// <summary>
    /// Formats a byte count using 1024-based units, e.g. 1536 gives "1.5 KB" with one decimal
    /// place.
    /// </summary>
    public class BytesToString
    {
        private static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string Convert(long value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            // Negative values are formatted as their magnitude with a leading minus sign.
            if (value < 0) { return "-" + Convert(-value, decimalPlaces); }
            // Zero is handled on its own because Math.Log of 0 is negative infinity.
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }

            // mag is 0 for bytes, 1 for KB, 2, for MB, etc.
            int mag = (int)Math.Log(value, 1024);

            // 1L << (mag * 10) == 2 ^ (10 * mag) 
            // [i.e. the number of bytes in the unit corresponding to mag]
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            // make adjustment when the value is large enough that
            // it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                // Example: 1023.97 KB rounds to "1,024.0", so the value is shown as "1.0 MB"
                // instead.
                mag += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }
    }
}
