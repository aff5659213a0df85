/*
 * Modes for hiding a watermark: while focused, on click, or once text is entered.
 */
namespace MiraLor.Controls
{
    public enum WatermarkBehavior
    {
        HiddenWhenFocused,
        HideOnClick,
        HideOnTextEntered
    }
}
