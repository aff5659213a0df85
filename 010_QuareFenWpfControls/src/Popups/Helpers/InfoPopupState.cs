/*
 * Records whether an info popup has been seen; Unseen is the default (0).
 */
namespace QuareFen.Wpf.Controls.Popups.Helpers;

public enum InfoPopupState
{
    Unseen,
    Seen
}
