/*
 * Reports layout direction and input languages for right-to-left support. Flow direction is read
 * from a "FlowDirection" application resource, and keyboard cultures come from the native keyboard
 * layout list. Every property recomputes on each read, so HasRtlKeyboards queries the layouts
 * again each time.
 */
using OfficeSuite.Localization.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Localization
{
    /// <summary>Globalization tools</summary>
    public static class RightToLeftSupport
    {
        /// <summary>Global flow direction (left-to-right or right-to-left) for UI content</summary>
        public static FlowDirection FlowDirection
        {
            get
            {
                var configValue = Application.Current.Resources["FlowDirection"];
                FlowDirection flowDirection = FlowDirection.LeftToRight;
                if (configValue != null)
                {
                    // Text that does not parse, such as "Vertical", leaves the default
                    // LeftToRight. Numeric text like "1" also parses, to RightToLeft, and matching
                    // is case-sensitive.
                    _ = Enum.TryParse<FlowDirection>(configValue.ToString(), out flowDirection);
                }
                return flowDirection;
            }
        }
        /// <summary>Active keyboard layouts (languages)</summary>
        public static List<CultureInfo> KeyboardLayouts
        {
            get
            {
                IntPtr[] layouts = null;
                try
                {
                    // The first call's result sizes the array and the second call fills it; any
                    // exception here yields an empty list rather than an error.
                    int size = (int)NativeMethods.GetKeyboardLayoutList(0, null);
                    layouts = new IntPtr[size];
                    _ = NativeMethods.GetKeyboardLayoutList(layouts.Length, layouts);
                }
                catch { layouts = null; }
                // Only the low 16 bits of each handle are kept and used as a culture ID; IDs that
                // cannot be resolved are dropped.
                var keyboardLayouts = layouts?.Select(value => ((int)value & 0xFFFF))
                    .Select(culture => SafeGetCultureInfo(culture)).Where(info => info != null).ToList();
                return keyboardLayouts ?? new List<CultureInfo>();
            }
        }
        /// <summary>Checks if there are right-to-left keyboadrs in the active keyboard layouts (languages)</summary>
        public static bool HasRtlKeyboards =>
            KeyboardLayouts.Where(k => k.TextInfo.IsRightToLeft).Any();
        /// <summary>
        /// Returns null for IDs that CultureInfo rejects, so one unknown layout does not fail the
        /// whole list.
        /// </summary>
        private static CultureInfo SafeGetCultureInfo(int culture)
        {
            try
            {
                return CultureInfo.GetCultureInfo(culture);
            }
            catch
            {
                return null;
            }
        }
    }
}
