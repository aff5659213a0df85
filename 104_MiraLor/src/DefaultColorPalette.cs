using System.Collections.Generic;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// One palette entry. Equality and hashing use only the colour, so the tooltip never makes two
    /// entries differ.
    /// </summary>
    public class ColorItem : ViewModelBase
    {
        public string ToolTipString { get; private set; }
        /// <summary>
        /// Changing Color on an item already held in a hashed collection would leave it under its
        /// old hash.
        /// </summary>
        public Color Color { get; protected set; }

        public ColorItem(Color color, string toolTipString = null)
        {
            Color = color;
            ToolTipString = toolTipString;
        }

        /// <summary>
        /// Matches another ColorItem or a boxed Color with the same value. Null or any other type
        /// gives false. This lets lookups such as Contains find a freshly created item with the
        /// same colour.
        /// </summary>
        public override bool Equals(object other)
        {
            var otherColor = other is ColorItem item ? item.Color : other as Color?;
            return Color.Equals(otherColor);
        }

        /// <summary>
        /// Hashes the colour alone so it agrees with Equals. Entries that differ only by tooltip
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Color.GetHashCode();
        }
    }

    /// <summary>
    /// Static palette sets shared by every picker instance. Changing one of these items changes it
    /// for all pickers.
    /// </summary>
    public class DefaultColorPaletteItems
    {
        /// <summary>
        /// Header row of ten base colours, one per tint group of the main palette.
        /// </summary>
        public static IEnumerable<ColorItem> HeaderPaletteItems = new ColorItem[] {
            new ColorItem( Color.FromRgb(255, 255, 255)),
            new ColorItem(Color.FromRgb(000, 000, 000)),
            new ColorItem(Color.FromRgb(238, 236, 225)),
            new ColorItem(Color.FromRgb( 31,  73, 125)),
            new ColorItem(Color.FromRgb( 79, 129, 189)),
            new ColorItem(Color.FromRgb(192,  80,  77)),
            new ColorItem(Color.FromRgb(155, 187,  89)),
            new ColorItem(Color.FromRgb(128, 100, 162)),
            new ColorItem(Color.FromRgb( 75, 172, 198)),
            new ColorItem(Color.FromRgb(247, 150,  70)),
        };


        /// <summary>
        /// Entries are tints and shades of the header colours, in the order shown. For example,
        /// white darker 5% gives 255 * 0.95 = 242, and Blue (79,129,189) lighter 80% gives 79 +
        /// (255 - 79) * 0.8 = 220, which yields (220,230,242).
        /// </summary>
        public static IEnumerable<ColorItem> MainPaletteItems = new ColorItem[] {
            /* first column */
            new ColorItem(Color.FromRgb(242, 242, 242)),  /* white, background, darker 5% */
            new ColorItem(Color.FromRgb(217, 217, 217)),  /* white, background, darker 15% */
            new ColorItem(Color.FromRgb(191, 191, 191)),  /* white, background, darker 25% */
            new ColorItem(Color.FromRgb(166, 166, 166)),  /* white, background, darker 35% */
            new ColorItem(Color.FromRgb(128, 128, 128)),  /* white, background, darker 50% */
            new ColorItem(Color.FromRgb(128, 128, 128)),  /* white, background, darker 50% */
            new ColorItem(Color.FromRgb( 89,  89,  89)),  /* white, background, darker 65% */
            new ColorItem(Color.FromRgb( 64,  64,  64)),  /* white, background, darker 75% */
            new ColorItem(Color.FromRgb( 38,  38,  38)),  /* white, background, darker 85% */
            new ColorItem(Color.FromRgb( 13,  13,  13)),  /* white, background, darker 95% */

            /* second column */
            new ColorItem(Color.FromRgb(221, 217, 194)),  /* Tan, Background 2, Darker 10% */
            new ColorItem(Color.FromRgb(196, 189, 150)),  /* Tan, Background 2, Darker 25% */
            new ColorItem(Color.FromRgb(147, 137,  83)),  /* Tan, Background 2, Darker 50% */
            new ColorItem(Color.FromRgb( 74,  69,  42)),  /* Tan, Background 2, Darker 75% */
            new ColorItem(Color.FromRgb( 29,  27,  17)),  /* Tan, Background 2, Darker 90% */

            /* third column */
            new ColorItem(Color.FromRgb(198, 217, 241)),  /* Dark Blue, Text 2, Lighter 80% */
            new ColorItem(Color.FromRgb(141, 179, 227)),  /* Dark Blue, Text 2, Lighter 60% */
            new ColorItem(Color.FromRgb( 84, 142, 213)),  /* Dark Blue, Text 2, Lighter 40% */
            new ColorItem(Color.FromRgb( 23,  54,  93)),  /* Dark Blue, Text 2, Darker 25% */
            new ColorItem(Color.FromRgb( 15,  36,  62)),  /* Dark Blue, Text 2, Darker 50% */

            /* fourth column */
            new ColorItem(Color.FromRgb(220, 230, 242)),  /* Blue, Accent 1, Lighter 80% */
            new ColorItem(Color.FromRgb(185, 205, 229)),  /* Blue, Accent 1, Lighter 60% */
            new ColorItem(Color.FromRgb(149, 179, 215)),  /* Blue, Accent 1, Lighter 40% */
            new ColorItem(Color.FromRgb( 55,  96, 146)),  /* Blue, Accent 1, Darker 25% */
            new ColorItem(Color.FromRgb( 37,  64,  97)),  /* Blue, Accent 1, Darker 50% */

            /* fifth column */
            new ColorItem(Color.FromRgb(242, 220, 219)),  /* Red, Accent 2, Lighter 80% */
            new ColorItem(Color.FromRgb(230, 185, 183)),  /* Red, Accent 2, Lighter 60% */
            new ColorItem(Color.FromRgb(217, 149, 148)),  /* Red, Accent 2, Lighter 40% */
            new ColorItem(Color.FromRgb(148,  55,  52)),  /* Red, Accent 2, Darker 25% */
            new ColorItem(Color.FromRgb( 99,  37,  35)),  /* Red, Accent 2, Darker 50% */

            /* sixth column */
            new ColorItem(Color.FromRgb(235, 241, 222)),  /* Green, Accent 3, Lighter 80% */
            new ColorItem(Color.FromRgb(215, 228, 188)),  /* Green, Accent 3, Lighter 60% */
            new ColorItem(Color.FromRgb(195, 214, 155)),  /* Green, Accent 3, Lighter 40% */
            new ColorItem(Color.FromRgb(118, 146,  60)),  /* Green, Accent 3, Darker 25% */
            new ColorItem(Color.FromRgb( 78,  97,  40)),  /* Green, Accent 3, Darker 50% */

            /* seventh column */
            new ColorItem(Color.FromRgb(230, 224, 236)),  /* Purple, Accent 4, Lighter 80% */
            new ColorItem(Color.FromRgb(204, 193, 218)),  /* Purple, Accent 4, Lighter 60% */
            new ColorItem(Color.FromRgb(179, 162, 199)),  /* Purple, Accent 4, Lighter 40% */
            new ColorItem(Color.FromRgb( 96,  74, 123)),  /* Purple, Accent 4, Darker 25% */
            new ColorItem(Color.FromRgb( 64,  49,  82)),  /* Purple, Accent 4, Darker 50% */

             /* eigth column */
            new ColorItem(Color.FromRgb(219, 238, 244)),  /* Aqua, Accent 5, Lighter 80% */
            new ColorItem(Color.FromRgb(183, 222, 232)),  /* Aqua, Accent 5, Lighter 60% */
            new ColorItem(Color.FromRgb(147, 205, 221)),  /* Aqua, Accent 5, Lighter 40% */
            new ColorItem(Color.FromRgb( 49, 133, 155)),  /* Aqua, Accent 5, Darker 25% */
            new ColorItem(Color.FromRgb( 33,  88, 103)),  /* Aqua, Accent 5, Darker 50% */

            /* nineth column */
            new ColorItem(Color.FromRgb(253, 234, 218)),  /* Orange, Accent 6, Lighter 80% */
            new ColorItem(Color.FromRgb(252, 213, 181)),  /* Orange, Accent 6, Lighter 60% */
            new ColorItem(Color.FromRgb(250, 192, 144)),  /* Orange, Accent 6, Lighter 40% */
            new ColorItem(Color.FromRgb(228, 108,  10)),  /* Orange, Accent 6, Darker 25% */
            new ColorItem(Color.FromRgb(152,  72,   7)),  /* Orange, Accent 6, Darker 50% */
        };

        /// <summary>
        /// Ten fixed standard colours that do not depend on the header row.
        /// </summary>
        public static IEnumerable<ColorItem> StandardPaletteItems = new ColorItem[] {
            new ColorItem(Color.FromRgb(192, 0, 0)),
            new ColorItem(Color.FromRgb(255, 0, 0)),
            new ColorItem(Color.FromRgb(255, 192, 0)),
            new ColorItem(Color.FromRgb(255, 255, 0)),
            new ColorItem(Color.FromRgb(146, 208, 80)),
            new ColorItem(Color.FromRgb(0, 176, 80)),
            new ColorItem(Color.FromRgb(0, 176, 240)),
            new ColorItem(Color.FromRgb(0, 112, 192)),
            new ColorItem(Color.FromRgb(0, 32, 96)),
            new ColorItem(Color.FromRgb(112, 48, 160)),
        };
    }
}
