/*
 * Fill kinds running from -1 (no fill) up to 11.
 */
namespace DocumentLibrary
{
    public enum FillType
    {
        MIN_VALUE = -1,
        NO_FILL = MIN_VALUE,
        /// <summary>
        /// Follows NO_FILL, which equals MIN_VALUE -1, so FILL_SOLID is 0 and
        /// FILL_SHADE_RECTANGULAR, the MAX_VALUE, is 11.
        /// </summary>
        FILL_SOLID,
        FILL_PATTERN,
        FILL_TEXTURE,
        FILL_PICTURE,
        FILL_SHADE,
        FILL_SHADE_CENTER,
        FILL_SHADE_SHAPE,
        FILL_SHADE_SCALE,
        FILL_SHADE_TITLE,
        FILL_BACKGROUND,
        FILL_SHADE_RADIAL,
        FILL_SHADE_RECTANGULAR,
        MAX_VALUE = FILL_SHADE_RECTANGULAR
    }
}
