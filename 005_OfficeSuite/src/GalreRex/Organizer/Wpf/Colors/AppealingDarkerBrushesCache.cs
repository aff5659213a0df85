/*
 * Keeps one frozen brush per color string, looked up case-insensitively. A string that
 * AppealingColors knows is parsed as ARGB hex, while any other string is snapped to the nearest
 * palette color through ToTrueColor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using GalreRex.Organizer.Core.Colors;

namespace GalreRex.Organizer.Wpf.Colors
{
    internal class AppealingDarkerBrushesCache
    {
        private static readonly Dictionary<string, Brush> colorStringToAppealingLighterBrushMap = new Dictionary<string, Brush>(StringComparer.OrdinalIgnoreCase);

        public static Brush GetBrush(string colorString)
        {
            // On a miss, the brush is built, frozen and stored, so later calls with the same
            // string in any letter case return that same instance.
            if (!colorStringToAppealingLighterBrushMap.TryGetValue(colorString, out Brush brush))
            {
                brush = new SolidColorBrush(
                    AppealingColors.HasColor(colorString) ? 
                        colorString.ToARGBColor() : 
                        colorString.ToTrueColor());
                brush.Freeze();
                colorStringToAppealingLighterBrushMap.Add(colorString, brush);
            }

            return brush;
        }
    }
}
