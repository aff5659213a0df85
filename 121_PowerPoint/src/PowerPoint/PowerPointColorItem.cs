/*
 * Color item that also carries the DrawML color it stands for.
 */
using DocumentLibrary;
using MiraLor;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace PowerPoint
{
    public class PowerPointColorItem : ColorItem
    {
        public PowerPointColorItem(DrawMLColor drawmlColor, Color color, string toolTip = null)
            : base(color, toolTip)
        {
            this.DrawMLColor = drawmlColor;
        }

        /// <summary>
        /// The private setter fixes the value at construction.
        /// </summary>
        public DrawMLColor DrawMLColor { get; private set; }

        public override bool Equals(object other)
        {
            PowerPointColorItem otherColorItem = other as PowerPointColorItem;
            if (otherColorItem == null)
            {
                // When other is null or not a PowerPointColorItem, ColorItem's own comparison
                // decides.
                return base.Equals(other);
            }

            // Two PowerPointColorItems compare by DrawMLColor.equalsTo, not by their displayed
            // Color.
            return this.DrawMLColor.equalsTo(otherColorItem.DrawMLColor);
        }
        public override int GetHashCode()
        {
            // The hash uses only the displayed WPF Color.
            return this.Color.GetHashCode();
        }
    }
}
