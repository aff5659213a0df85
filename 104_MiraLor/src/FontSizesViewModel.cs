using System.Collections.Generic;

namespace MiraLor
{
    /// <summary>
    /// The font sizes, in points, that the font controls offer and step through, smallest first.
    /// </summary>
    public static class FontSizesViewModel
    {
        public static IReadOnlyList<double> FontSizes { get; } = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
    }
}
