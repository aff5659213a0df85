/*
 * Provides color helpers: parsing hex strings with the alpha either first or last, blending toward
 * white or black by linear interpolation, snapping a color to the nearest AppealingColors palette
 * entry, and building frozen brushes from hex strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using OfficeSuite.Organizer.Core.Colors;

namespace OfficeSuite.Organizer.Wpf.Colors
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Returns squared Euclidean distance over R, G and B, ignoring alpha; no square root is
        /// needed because the value is only compared. Example: (10,20,30) against (13,24,30) gives
        /// 9+16+0=25.
        /// </summary>
        private static int GetDistance(Color current, Color match)
        {
            var rDistance = current.R - match.R;
            var gDistance = current.G - match.G;
            var bDistance = current.B - match.B;

            return rDistance*rDistance+gDistance*gDistance+bDistance*bDistance;
        }

        /// <summary>
        /// Because the comparison is a strict &lt;, ties keep the earlier color, and an empty
        /// sequence returns current unchanged.
        /// </summary>
        private static Color FindNearestColor(IEnumerable<Color> colors,
            Color current)
        {
            var minDistance = int.MaxValue;
            var result = current;

            foreach (var c in colors)
            {
                var distance = GetDistance(current, c);

                if (distance < minDistance)
                {
                    result = c;
                    minDistance = distance;
                }
            }

            return result;
        }

        /// <summary>
        /// Parse Color from Hex.
        /// </summary>
        private static Color ToColor(this string hex, int alphaStartPosition)
        {
            // Strips '#' and right-pads to six digits, so "#F0" becomes "F00000". With eight
            // digits, alpha is read at alphaStartPosition and RGB starts just after it modulo 8:
            // position 6 gives start 0 (RRGGBBAA), and position 0 gives start 2 (AARRGGBB).
            hex = hex.Replace("#", "").PadRight(6, '0');

            // Alpha stays 255 for six-digit input; r, g and b are always overwritten below.
            byte a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;

            int start = 0;

            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(alphaStartPosition, 2), NumberStyles.HexNumber);
                start = (alphaStartPosition + 2) % 8;
            }

            r = byte.Parse(hex.Substring(start, 2), NumberStyles.HexNumber);
            g = byte.Parse(hex.Substring(start+2, 2), NumberStyles.HexNumber);
            b = byte.Parse(hex.Substring(start+4, 2), NumberStyles.HexNumber);

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Linear Interpolation between two values
        /// </summary>
        /// <param name="start">Start Value</param>
        /// <param name="end">End Value</param>
        /// <param name="amount">val between 0f-1f</param>
        public static float Lerp(this float start, float end, float amount)
        {
            // amount is not clamped: start 100, end 200 and amount 0.25 give 125, while amount 1.5
            // gives 250.
            var difference = end - start;
            var adjusted = difference*amount;
            return start + adjusted;
        }

        /// <summary>
        ///	Interpolates between two colors using a linear interpolation
        /// </summary>
        /// <param name="color">From color</param>
        /// <param name="to">Target color</param>
        /// <param name="amount">Value between 0f-1f</param>
        public static Color Lerp(this Color color, Color to, float amount)
        {
            // start colors
            float sr = color.R;
            float sg = color.G;
            float sb = color.B;

            // end colors
            float er = to.R;
            float eg = to.G;
            float eb = to.B;

            // linear interpolate between the two
            byte r = (byte)Lerp(sr, er, amount);
            byte g = (byte)Lerp(sg, eg, amount);
            byte b = (byte)Lerp(sb, eb, amount);

            return Color.FromArgb(color.A, r, g, b);
        }

        /// <summary>
        /// Moves each channel a fraction of the way to white: 0.1 applied to (200,100,0) gives
        /// (205,115,25) after truncation.
        /// </summary>
        public static Color Lighter(this Color color, float amount = 0.1f)
            => Lerp(color,
                Color.FromRgb(255, 255, 255),
                amount);

        public static Color Darker(this Color color, float amount = 0.1f)
            => Lerp(color,
                Color.FromRgb(0, 0, 0),
                amount);

        public static Color ToLighterColor(this Color color, float ammount = 0.7f) => color.Lighter(ammount);

        /// <summary>
        /// A fixed 0.7 toward black keeps 30% of each channel, so (200,100,50) becomes (60,30,15).
        /// </summary>
        public static Color ToDarkerColor(this Color color) => color.Darker(0.7f);

        /// <summary>
        /// The input is parsed with alpha last, and the palette is rebuilt on every call; the
        /// returned color carries the palette entry's alpha, not the input's.
        /// </summary>
        public static Color ToTrueColor(this string hexColor)
        {
            var color = hexColor.ToRGBAColor();
            var colors = AppealingColors.ColorSet
                             .Select(c => (Color)ColorConverter.ConvertFromString(c));
            return FindNearestColor(colors, color);
        }

        /// <summary>
        /// Both use ToColor: RGBA reads alpha from the last two digits, and ARGB reads it from the
        /// first two.
        /// </summary>
        public static Color ToRGBAColor(this string hex) => hex.ToColor(6);
        public static Color ToARGBColor(this string hex) => hex.ToColor(0);

        /// <summary>
        /// Expects "#AARRGGBB" and moves the alpha to the end, so "#80FF0000" becomes "#FF000080";
        /// a string shorter than nine characters makes Substring throw.
        /// </summary>
        public static string ToRGBAFromARGBHex(this string hex)
        {
            var a = hex.Substring(1, 2);
            var rgb = hex.Substring(3, 6);

            return $"#{rgb}{a}";
        }

        public static SolidColorBrush ToSolidColorBrush(this string hex_code)
        {
            var brush = (SolidColorBrush)new BrushConverter().ConvertFromString(hex_code)!;
            brush.Freeze();
            return brush;
        }
    }
}
