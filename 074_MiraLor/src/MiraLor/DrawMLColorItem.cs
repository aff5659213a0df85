/*
 * A colour swatch item that also carries the document-model DrawML colour it came from, and
 * compares by that colour.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using QuareFen.Wpf.Controls;

namespace MiraLor
{
    public class DrawMLColorItem : ColorItem
    {
        public DrawMLColorItem(DocumentLibrary.DrawMLColor drawmlColor, System.Windows.Media.Color color, string? toolTip = null) : base(color, toolTip)
        {
            DrawMLColor = drawmlColor;
        }

        public DocumentLibrary.DrawMLColor DrawMLColor { get; private set; }

        public override bool Equals(object other)
        {
            // Comparison with a non-DrawMLColorItem falls back to the base equality.
            if (other is not DrawMLColorItem x)
                return base.Equals(other);
            return DrawMLColor.equalsTo(x.DrawMLColor);
        }

        /// <summary>
        /// The hash uses the WPF Color passed to the base class, not DrawMLColor.
        /// </summary>
        public override int GetHashCode()
        {
            return Color.GetHashCode();
        }
    }
}
