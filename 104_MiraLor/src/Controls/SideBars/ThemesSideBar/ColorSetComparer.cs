/*
 * Treats two color sets as equal when their ThemeSetName values match, so hash-based collections
 * using this comparer match sets by name, not by instance.
 */
using System;
using System.Collections.Generic;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    internal class ColorSetComparer : IEqualityComparer<ColorSetBase>
    {
        public bool Equals(ColorSetBase colorSet, ColorSetBase othercolorSet)
        {
            // This also covers both arguments being null.
            if (ReferenceEquals(colorSet, othercolorSet))
            {
                return true;
            }

            if (colorSet is null || othercolorSet is null)
            {
                return false;
            }            

            return colorSet.ThemeSetName.Equals(othercolorSet.ThemeSetName);
        }

        public int GetHashCode(ColorSetBase obj)
        {
            // Hashing only the name keeps the hash consistent with Equals.
            return obj.ThemeSetName.GetHashCode();
        }
    }
}
