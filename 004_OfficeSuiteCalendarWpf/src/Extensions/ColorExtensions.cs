/*
 * Provides color helpers for the calendar: hex parsing in ARGB or RGBA order, linear blending
 * toward white or black, and an HSV round trip. ToTrueColor uses that round trip to push a color
 * toward stronger saturation and brightness. Parsed hex strings feed Lerp, Lighter and
 * ToLighterColor to get the pale shades the converters use.
 */
using System;
using System.Windows.Media;

namespace OfficeSuite.Calendar.Wpf.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Hue is in degrees from 0 to 360; Saturation and Value are fractions from 0 to 1.
        /// </summary>
        internal struct HsvColor
        {
            public double Hue { get; set; }
            public double Saturation { get; set; }
            public double Value { get; set; }
        }

        private static Color ToColor(this HsvColor hsvColor)
        {
            // hi picks the 60-degree hue sector and f is the position inside it. For example, hue
            // 90 with saturation 1 and value 1 gives hi 1 and f 0.5, so q = 128 after
            // Convert.ToInt32 rounding, and the result is (128, 255, 0) with alpha 255.
            int hi = Convert.ToInt32(Math.Floor(hsvColor.Hue / 60)) % 6;
            double f = hsvColor.Hue / 60 - Math.Floor(hsvColor.Hue / 60);

            double vD = hsvColor.Value * 255;
            var v = Convert.ToInt32(vD);
            var p = Convert.ToInt32(vD * (1 - hsvColor.Saturation));
            var q = Convert.ToInt32(vD * (1 - f * hsvColor.Saturation));
            var t = Convert.ToInt32(vD * (1 - (1 - f) * hsvColor.Saturation));

            if (hi == 0)
            {
                return Color.FromArgb(255, (byte) v, (byte) t, (byte) p);
            }

            if (hi == 1)
            {
                return Color.FromArgb(255, (byte) q, (byte) v, (byte) p);
            }

            if (hi == 2)
            {
                return Color.FromArgb(255, (byte) p, (byte) v, (byte) t);
            }

            if (hi == 3)
            {
                return Color.FromArgb(255, (byte) p, (byte) q, (byte) v);
            }

            if (hi == 4)
            {
                return Color.FromArgb(255, (byte) t, (byte) p, (byte) v);
            }

            return Color.FromArgb(255, (byte) v, (byte) p, (byte) q);
        }

        internal static HsvColor ToHSV(this Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));

            var asDrawingColor = System.Drawing.Color.FromArgb(color.R, color.G, color.B);

            // Hue comes from System.Drawing's GetHue, saturation is 1 - min/max (0 for black) and
            // value is max/255.
            return new HsvColor
            {
                Hue = asDrawingColor.GetHue(),
                Saturation = (max == 0) ? 0 : 1d - (1d * min / max),
                Value = max / 255d
            };
        }

        public static Color ToColor(this string hex, int alphaStartPosition)
        {
             // Padding only lengthens strings shorter than 6, so "#F0" becomes "F00000". A string
             // of exactly 8 characters carries alpha at alphaStartPosition; any other length reads
             // RGB from index 0 with alpha 255.
             hex = hex.Replace("#", "").PadRight(6, '0');

            byte r = 255, g = 255, b = 255, a= 255;
            int startPosition = 0;

            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(alphaStartPosition, 2), System.Globalization.NumberStyles.HexNumber);

                // With alpha first (position 0), RGB starts at 2; with alpha last (position 6), (6
                // + 2) % 8 wraps RGB back to 0.
                startPosition = (alphaStartPosition + 2) % 8;


            }

            r = byte.Parse(hex.Substring(startPosition, 2), System.Globalization.NumberStyles.HexNumber);
            g = byte.Parse(hex.Substring(startPosition + 2, 2), System.Globalization.NumberStyles.HexNumber);
            b = byte.Parse(hex.Substring(startPosition + 4, 2), System.Globalization.NumberStyles.HexNumber);

            return Color.FromArgb(a, r, g, b);
        }

        public static float Lerp(this float start, float end, float amount)
        {
            float difference = end - start;
            float adjusted = difference * amount;
            return start + adjusted;
        }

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

            // lerps
            var r = (byte) Lerp(sr, er, amount);
            var g = (byte) Lerp(sg, eg, amount);
            var b = (byte) Lerp(sb, eb, amount);
            return Color.FromArgb(color.A, r, g, b);
        }

        public static Color Lighter(this Color color, float amount = 0.1f)
        {
            return color.Lerp(Color.FromRgb(255, 255, 255), amount);
        }

        public static Color Darker(this Color color, float amount = 0.1f)
        {
            return color.Lerp(Color.FromRgb(0, 0, 0), amount);
        }

        public static Color ToRGBAColor(this string hex)
        {
            return hex.ToColor(6);
        }

        public static Color ToARGBColor(this string hex)
        {
            return hex.ToColor(0);
        }

        /// <summary>
        /// Expects "#AARRGGBB" and moves the two alpha digits to the end, so "#80112233" becomes
        /// "#11223380".
        /// </summary>
        public static string ToRGBAFromARGBHex(this string hex)
        {
            var alpha = hex.Substring(1, 2);
            var color = hex.Substring(3, 6);

            return "#" + color + alpha;
        }

        public static Color ToLighterColor(this Color color)
        {
            return color.Lighter(0.7f);
        }

        /// <summary>
        /// Reads the hex as RGBA, so alpha is dropped and the result is always opaque.
        /// </summary>
        public static Color ToTrueColor(this string hexColor)
        {
            var hsv = hexColor.ToRGBAColor().ToHSV();
            hsv.Saturation -= 0.25d;
            // Lowers saturation by 0.25, but anything that falls under 0.4 jumps to 0.88. So 1.0
            // becomes 0.75, while 0.6 drops to 0.35 and is then set to 0.88. Brightness gains 0.4,
            // capped at 1.
            if (hsv.Saturation < 0.4d)
                hsv.Saturation = 0.88d;
            hsv.Value = Math.Min(hsv.Value + 0.4, 1);

            return hsv.ToColor();
        }

        public static SolidColorBrush ToSolidColorBrush(this string hex_code)
        {
            var converter = new BrushConverter();
            // The cast needs the string to describe a solid color, since BrushConverter returns a
            // Brush.
            return (SolidColorBrush)converter.ConvertFromString(hex_code);
        }
    }
}
