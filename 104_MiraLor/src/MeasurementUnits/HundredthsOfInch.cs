using System;
using System.Diagnostics;
using static quarefen.MeasureTypes;

namespace MiraLor.MeasurementUnits
{
    /// <summary>
    /// A length in hundredths of an inch, the unit in which System.Drawing.Printing reports paper
    /// sizes and printable areas.
    /// </summary>
    [DebuggerDisplay("{Value}/100\"")]
    public struct HundredthsOfInch
    {
        public const double PerInch = 100d;

        public HundredthsOfInch(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static bool operator <(HundredthsOfInch a, HundredthsOfInch b) => a.Value < b.Value;

        public static bool operator >(HundredthsOfInch a, HundredthsOfInch b) => a.Value > b.Value;

        public static explicit operator double(HundredthsOfInch a) => a.Value;

        public static implicit operator Inches(HundredthsOfInch a) => new Inches(a.Value / PerInch);

        public static explicit operator HundredthsOfInch(Inches a) => new HundredthsOfInch(a.Value * PerInch);

        public static explicit operator DeviceIndependentPixels(HundredthsOfInch a) => new DeviceIndependentPixels((Inches)a);
    }
}
