/*
 * Five fill shading variants, numbered 0 through 4 in declaration order.
 */
namespace DocumentLibrary
{
    public enum FillStyle
    {
        FILL_STYLE_NORMAL,
        FILL_STYLE_DARKEN,
        FILL_STYLE_DARKEN_LESS,
        FILL_STYLE_LIGHTEN,
        FILL_STYLE_LIGHTEN_LESS,
    }
}
