/*
 * Two filter choices, Default and Top10, pinned to values 0 and 1.
 */
namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels
{
    internal enum SharedWithMeFilter
    {
        Default = 0,
        Top10 = 1,
    }
}
