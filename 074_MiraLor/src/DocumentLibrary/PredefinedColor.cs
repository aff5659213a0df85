/*
 * Built-in colour sets: four colorful palettes at 0–3 and thirteen monochromatic ones at 4–16, so
 * MONOCHROMATIC_n equals n + 3. CUSTOM sits at -1, outside both groups.
 */
namespace DocumentLibrary
{
    public enum PredefinedColor
    {
        CUSTOM = -1,
        COLORFUL_1 = 0,
        COLORFUL_2 = 1,
        COLORFUL_3 = 2,
        COLORFUL_4 = 3,
        MONOCHROMATIC_1 = 4,
        MONOCHROMATIC_2 = 5,
        MONOCHROMATIC_3 = 6,
        MONOCHROMATIC_4 = 7,
        MONOCHROMATIC_5 = 8,
        MONOCHROMATIC_6 = 9,
        MONOCHROMATIC_7 = 10,
        MONOCHROMATIC_8 = 11,
        MONOCHROMATIC_9 = 12,
        MONOCHROMATIC_10 = 13,
        MONOCHROMATIC_11 = 14,
        MONOCHROMATIC_12 = 15,
        MONOCHROMATIC_13 = 16,
    }
}
