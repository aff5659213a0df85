using System;
using System.Diagnostics;
using static quarefen.MeasureTypes;

namespace MiraLor.MeasurementUnits
{
    /// <summary>
    /// A length in device-independent pixels, 1/96 of an inch: the unit of WPF layout and of the
    /// sizes in a print ticket.
    /// </summary>
    [DebuggerDisplay("{Value}dip")]
    public struct DeviceIndependentPixels
    {
        public const double PerInch = 96d;

        private const int TwipsPerInch = 1440;

        public DeviceIndependentPixels(double value)
        {
            Value = value;
        }

        public DeviceIndependentPixels(Inches inches)
            : this(inches.Value * PerInch)
        {
        }

        public double Value { get; }

        public static DeviceIndependentPixels operator -(DeviceIndependentPixels a, DeviceIndependentPixels b) => new DeviceIndependentPixels(a.Value - b.Value);

        public static bool operator <(DeviceIndependentPixels a, DeviceIndependentPixels b) => a.Value < b.Value;

        public static bool operator >(DeviceIndependentPixels a, DeviceIndependentPixels b) => a.Value > b.Value;

        public static implicit operator double(DeviceIndependentPixels a) => a.Value;

        public static explicit operator Inches(DeviceIndependentPixels a) => new Inches(a.Value / PerInch);

        public static explicit operator HundredthsOfInch(DeviceIndependentPixels a) => (HundredthsOfInch)(Inches)a;

        /// <summary>
        /// Rounded to whole twips: 24 DIP, a quarter inch, gives 360 twips.
        /// </summary>
        public static explicit operator Twips(DeviceIndependentPixels a) => new Twips((int)Math.Round(a.Value / PerInch * TwipsPerInch));
    }
}
