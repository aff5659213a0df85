using QuareFen;
using System;

namespace OfficeSuite.Framework.Wpf
{
    [Obsolete("This class is obsolete and will be removed in a future version. Use QuareFen.Wpf.Display.DevicePixelSnap instead.")]
    public class DevicePixelSnap
    {
        /// <summary>
        /// Tolerance comparison, so a computed scale such as 1.0000001 still takes the whole-pixel
        /// path.
        /// </summary>
        public bool IsDpiScale1 => DoubleUtil.AreClose(DpiScale, 1.0);

        /// <summary>
        /// Value to use to align to device pixels
        /// </summary>
        public double DpiScale { get; private set; }
        public double PixelSize { get; private set; }

        internal DevicePixelSnap()
        {
            SetDpiScale(1.0);
        }

        internal void SetDpiScale(double dpiScale)
        {
            // DpiScale starts at 0, so the first call, made from the constructor, always passes
            // this check.
            if (dpiScale != DpiScale)
            {
                // Clamped to at least 1.0. For example, 0.75 becomes 1.0, and PixelSize becomes
                // 1.0.
                DpiScale = Math.Max(dpiScale, 1.0);
                PixelSize = 1.0 / DpiScale;
            }
        }

        /// <summary>
        /// Round a value off to the nearst integer value using the snap to device pixels feature.
        /// </summary>
        public double SnapValue(double value)
        {
            // if dpi is 1 then we need to snap to those pixels otherwise the line is sometimes placed between pixels and is showen anti-aliased
            if (IsDpiScale1)
            {
                return Math.Round(value);
            }

            // At scale 1.5, 10.4 * 1.5 = 15.6 rounds to 16, and 16 / 1.5 ≈ 10.667.
            var result = Math.Round(value * DpiScale) / DpiScale;
            // Falls back to the input when the scaled value overflows, or when the result is NaN
            // or close to double.MaxValue.
            return DoubleUtil.IsNaN(result) || double.IsInfinity(result) || DoubleUtil.AreClose(result, double.MaxValue) ? value : result;
        }

        /// <summary>
        /// Floor a value off to the nearst integer value using the snap to device pixels feature.
        /// </summary>
        public double FloorValue(double value)
        {
            // if dpi is 1 then we need to snap to those pixels otherwise the line is sometimes placed between pixels and is showen anti-aliased
            if (IsDpiScale1)
            {
                return Math.Floor(value);
            }

            // At scale 1.5, 10.4 gives floor(15.6) = 15, and 15 / 1.5 = 10.0.
            var result = Math.Floor(value * DpiScale) / DpiScale;
            return DoubleUtil.IsNaN(result) || double.IsInfinity(result) || DoubleUtil.AreClose(result, double.MaxValue) ? value : result;
        }
    }
}
