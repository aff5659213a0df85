using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.MeasurementUnits
{
    /// <summary>
    /// The static text hooks of a generic measure value. <see cref="Format"/> rounds first and
    /// then formats, so a displayed value lands back on itself when it is parsed again.
    /// <see cref="Parse"/> is its inverse: it strips the unit name before it reads the number.
    /// </summary>
    public static class MeasureText
    {
        /// <summary>Rounds to the decimals a unit is shown with, away from zero.</summary>
        public static double Round(double value, int decimals)
            => Math.Round(value, decimals, MidpointRounding.AwayFromZero);

        /// <summary>Formats a value to the decimals a unit is shown with, followed by its name.</summary>
        public static string Format(double value, int decimals, string unitName, string composeFormat, CultureInfo culture)
        {
            // The '#' placeholders drop trailing zeros, so 2.50 with two decimals shows as "2.5".
            string numeric = decimals == 0 ? "0" : "0." + new string('#', decimals);
            double rounded = Round(value, decimals);
            // Rounding can leave negative zero, as -0.001 to two decimals does; replacing it with
            // 0 stops "-0" from being shown.
            string number = (rounded == 0 ? 0 : rounded).ToString(numeric, culture);
            return string.Format(culture, composeFormat, number, unitName);
        }

        /// <summary>
        /// Parses a value with the unit it carries, or a bare number, converted to
        /// <paramref name="unit"/>. Returns null rather than a number when there is none.
        /// </summary>
        public static double? Parse(string text, CultureInfo culture, IReadOnlyDictionary<MeasureUnit, string> localizedNames,
                                    MeasureUnit unit, int decimals)
        {
            if (!TryParse(text, culture, localizedNames, out double value, out MeasureUnit? named))
                return null;

            // A bare number is read as already in the target unit; a value naming another unit is
            // converted and then rounded, so "1 in" in millimetres with one decimal gives 25.4.
            return Round(MeasureUnits.Convert(value, named ?? unit, unit), decimals);
        }

        /// <summary>
        /// Reads a number with the unit it names, where there is one, without converting it.
        /// A value with no unit leaves <paramref name="unit"/> null.
        /// </summary>
        public static bool TryParse(string text, CultureInfo culture, IReadOnlyDictionary<MeasureUnit, string> localizedNames,
                                    out double value, out MeasureUnit? unit)
        {
            string numeric = (text ?? string.Empty).Trim();
            unit = null;

            // The longest name has to win: a shorter one must never be tried while a longer
            // one still fits, which the ordering guarantees.
            foreach ((string Name, MeasureUnit Unit) in Names(localizedNames))
            {
                // The suffix is checked before the prefix for each name, so "5 in" and "in 5" both
                // parse as inches.
                if (numeric.EndsWith(Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Once a unit name matches, no other name is tried, so a longer name always
                    // wins over a shorter one that also fits, such as "inch" over "in".
                    numeric = numeric.Substring(0, numeric.Length - Name.Length).TrimEnd();
                    unit = Unit;
                    break;
                }

                if (numeric.StartsWith(Name, StringComparison.OrdinalIgnoreCase))
                {
                    numeric = numeric.Substring(Name.Length).TrimStart();
                    unit = Unit;
                    break;
                }
            }

            // Infinity and NaN are rejected, so only a finite number ever reaches a conversion.
            if (double.TryParse(numeric, NumberStyles.Float, culture, out value) && !double.IsNaN(value) && !double.IsInfinity(value))
                return true;

            // On failure both outputs are reset, so a caller never sees a unit without a number.
            value = default;
            unit = null;
            return false;
        }

        /// <summary>Every spelling, localized and invariant, longest first.</summary>
        private static IEnumerable<(string Name, MeasureUnit Unit)> Names(IReadOnlyDictionary<MeasureUnit, string> localizedNames)
            => localizedNames.Select(entry => (Name: entry.Value, Unit: entry.Key))
                             .Concat(InvariantNames)
                             .Where(entry => entry.Name.Length > 0)
                             .OrderByDescending(entry => entry.Name.Length);

        /// <summary>
        /// Spellings recognized whatever the current language.
        /// </summary>
        private static readonly (string Name, MeasureUnit Unit)[] InvariantNames =
        {
            ("\"", MeasureUnit.Inch),
            ("in", MeasureUnit.Inch),
            ("inch", MeasureUnit.Inch),
            ("mm", MeasureUnit.Millimeter),
            ("cm", MeasureUnit.Centimeter),
            ("pt", MeasureUnit.Point),
            ("pi", MeasureUnit.Pica),
        };
    }

    /// <summary>Resolution and arithmetic for <see cref="MeasureUnit"/>, free of UI dependencies so it is platform-independent.</summary>
    public static class MeasureUnits
    {
        /// <summary>The stored default: follow the device region.</summary>
        public const int RegionDefault = 0;

        private const double MillimetersPerInch = 25.4;   // 1 inch = 25.4 mm exactly, by definition.
        private const double CentimetersPerInch = 2.54;   // 1 inch = 2.54 cm exactly.
        private const double PointsPerInch = 72;          // desktop publishing point.
        private const double PicasPerInch = 6;            // 12 points.

        /// <summary>
        /// Turns a stored preference into the unit to work in. Zero means follow the device
        /// region. A value that is no longer defined falls back to inches, so an old row with
        /// a retired enum member cannot crash the page.
        /// </summary>
        public static MeasureUnit Resolve(int stored)
        {
            // A region with no recognized name counts as metric and resolves to centimetres.
            if (stored == RegionDefault)
                return IsMetricRegion() ? MeasureUnit.Centimeter : MeasureUnit.Inch;

            MeasureUnit unit = (MeasureUnit)stored;
            // Enum.IsDefined rejects numbers with no named member, so a stale stored value falls
            // back to inches instead of leaking an undefined unit.
            return Enum.IsDefined(typeof(MeasureUnit), unit) ? unit : MeasureUnit.Inch;
        }

        /// <summary>Converts a value between units via the common inch pivot.</summary>
        public static double Convert(double value, MeasureUnit from, MeasureUnit to)
        {
            if (from == to)
                return value;

            // The value is divided to reach inches, then multiplied to reach the target unit: 10
            // mm to points is 10 / 25.4 * 72 ≈ 28.35.
            return value / UnitsPerInch(from) * UnitsPerInch(to);
        }

        /// <summary>Whether the device region uses metric units; an unrecognized region counts as metric.</summary>
        private static bool IsMetricRegion()
        {
            try
            {
                return new RegionInfo(CultureInfo.CurrentCulture.Name).IsMetric;
            }
            catch (ArgumentException)
            {
                return true;
            }
        }

        /// <summary>How many of a unit make one inch; inches themselves count as one.</summary>
        private static double UnitsPerInch(MeasureUnit unit)
        {
            switch (unit)
            {
                case MeasureUnit.Millimeter: return MillimetersPerInch;
                case MeasureUnit.Centimeter: return CentimetersPerInch;
                case MeasureUnit.Point:      return PointsPerInch;
                case MeasureUnit.Pica:       return PicasPerInch;
                // Inch and any other unlisted unit both count as one per inch, so converting
                // between them leaves the value unchanged.
                default:                     return 1;
            }
        }
    }
}
