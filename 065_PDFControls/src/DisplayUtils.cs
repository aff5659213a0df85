using System;
using System.Reflection;
using System.Windows;

namespace PDF.Controls
{
    public class DisplayUtils
    {

        static DisplayUtils()
        {
            // Reads the non-public SystemParameters.Dpi through reflection once at type load; if
            // the property is missing, the type initializer throws.
            Dpi = (int)typeof(SystemParameters).
                GetProperty("Dpi", BindingFlags.Static | BindingFlags.NonPublic).
                GetValue(null, null);

            DpiX = (int)typeof(SystemParameters).
                GetProperty("DpiX", BindingFlags.Static | BindingFlags.NonPublic).
                GetValue(null, null);
        }

        /// <summary>
        /// Gets the standard DPI of the current desktop.
        /// </summary>
        public static int Dpi
        {
            get;
            private set;
        }

        public static int DpiX
        {
            get;
            private set;
        }

        public static double BmpFloor(double v)
        {
            // Bmp uses the default DPI 96 to calculate its size. 
            double factor = (double)Dpi / 96;
            // Snaps to whole device pixels; at Dpi 144, factor 1.5, v=10.5 gives floor(15.75)/1.5
            // = 10.
            return System.Math.Floor(v * factor) / factor;
        }

        public static double BmpCeiling(double v)
        {
            // Bmp uses the default DPI 96 to calculate its size. 
            // To ensure no bit cut off, should ceil the v to the up most integer. 
            double factor = (double)Dpi / 96;
            return System.Math.Ceiling(v * factor) / factor;
        }
    }
}
