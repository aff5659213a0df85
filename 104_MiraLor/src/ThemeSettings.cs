using System;
using System.Linq;
using System.Windows.Media;

namespace MiraLor
{
    public class ThemeColorSetSettings2
    {
        public string ThemeSetName { get; set; }
        public int[] Colors { get; set; }

        /// <summary>
        /// Empty name and array keep a deserializer's default instance free of nulls.
        /// </summary>
        public ThemeColorSetSettings2()
        {
            ThemeSetName = string.Empty;
            Colors = new int[] {};
        }

        public ThemeColorSetSettings2(ColorSetBase set)
        {
            ThemeSetName = set.ThemeSetName;
            // Count() reads the sequence again on each loop test.
            Colors = new int[set.Colors.Count()];

            for (int i = 0; i < set.Colors.Count(); i++)
            {
                // Each color is stored as one int so the array serializes as plain numbers. The
                // result keeps the order and count of the source colors.
                Colors[i] = ColorConverterHelper.ColorToInt(set.Colors[i]);
            }
        }
    }

    public class ThemeFontSetSettings2
    {
        public string Name { get; init; }
        public Controls.SideBars.ThemesSideBar.FontScript LatinScript { get; init; }
        public Controls.SideBars.ThemesSideBar.FontScript ComplexScript { get; init; }
        public Controls.SideBars.ThemesSideBar.FontScript EastAsianScript { get; init; }
        public string MajorFont { get; init; }
        public string MinorFont { get; init; }

        public static implicit operator ThemeFontSetSettings2(Controls.SideBars.ThemesSideBar.FontSet fontSet)
        {
            return new ThemeFontSetSettings2
            {
                Name = fontSet.Name,
                MajorFont = fontSet.LatinScript.MajorFont,
                MinorFont = fontSet.LatinScript.MinorFont,
                LatinScript = fontSet.LatinScript,
                EastAsianScript = fontSet.EastAsianScript,
                ComplexScript = fontSet.ComplexScript
            };
        }
    }

    /// <summary>
    /// A saved colour set in the binary form that the settings stored before their JSON form (ThemeColorSetSettings2);
    /// the settings migrations read it. The fields are those of ThemeColorSet.cs's class of this name (left out), which
    /// the binary form names.
    /// </summary>
    [Serializable]
    public class ThemeColorSetSettings
    {
        public string ThemeSetName;
        public int[] Colors;
    }
}
