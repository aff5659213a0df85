using System;
using System.Windows.Media;

namespace OfficeSuite.Framework.Wpf
{
    /// <summary>
    /// This is a source for DevicePixelSnap. The reason we need this is to be able to reset the dpi in themeresources when we open another window.
    /// For example, when in UWE, we need to use the dpi of the parent window.
    /// </summary>
    [Obsolete("This class is obsolete and will be removed in a future version. Use QuareFen.Wpf.Display.DevicePixelSnapSource instead.")]
    public class DevicePixelSnapSource
    {
        /// <summary>
        /// The object responsible with adjusting values to dpi. Default dpi is 1.
        /// </summary>
        public DevicePixelSnap DevicePixelSnap { get; } = new DevicePixelSnap();

        /// <summary>
        /// Set the dpiscale to be used by DevicePixelSnap
        /// </summary>
        /// <param name="visual"></param>
        public void SetDpiScaleFrom(Visual visual)
        {
            // A null visual leaves the current scale unchanged.
            if (visual != null)
            {
                // Only the horizontal scale is taken, because DevicePixelSnap holds a single
                // factor for all values.
                DevicePixelSnap.SetDpiScale(VisualTreeHelper.GetDpi(visual).DpiScaleX);
            }
        }

        /// <summary>
        /// Set the dpiscale to be used by DevicePixelSnap
        /// </summary>
        /// <param name="dpi"></param>
        public void SetDpiScale(double dpi)
        {
            // DevicePixelSnap raises values below 1.0 to 1.0.
            DevicePixelSnap.SetDpiScale(dpi);
        }
    }
}
