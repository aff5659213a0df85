/*
 * Ways a popup can open or close; None is the default value.
 */
namespace QuareFen.Wpf.Controls.Popups;

public enum PopupOpenClose
{
    None,
    MouseCapture,
    Hover,
    CloseOnAction,
    OnLoadedToVisible
}
