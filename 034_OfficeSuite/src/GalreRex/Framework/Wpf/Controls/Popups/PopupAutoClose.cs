/*
 * Names the ways a popup may close on its own, or not at all.
 */
namespace GalreRex.Framework.Wpf.Controls.Popups;

public enum PopupAutoClose
{
    None,
    AutoClose,
    AutoCloseOnMouseLeave,
}
