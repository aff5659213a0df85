/*
 * Vertical text anchors 0–9: top, middle and bottom, then centered and baseline variants.
 * MIN_VALUE and MAX_VALUE alias 0 and 9 as bounds.
 */
namespace DocumentLibrary
{
    public enum VerticalTextAlignment
    {
        AnchorTop = 0,
        AnchorMiddle = 1,
        AnchorBottom = 2,
        AnchorTopCentered = 3,
        AnchorMiddleCentered = 4,
        AnchorBottomCentered = 5,
        AnchorTopBaseline = 6,
        AnchorBottomBaseline = 7,
        AnchorTopCenteredBaseline = 8,
        AnchorBottomCenteredBaseline = 9,
        MIN_VALUE = 0,
        MAX_VALUE = 9
    }
}
