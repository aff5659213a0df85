/*
 * Sort direction choices, where Ascn is value zero and therefore the default, and None is the
 * third value.
 */
namespace MiraLor.Controls.FileMenuWindow.Open
{
    internal enum SortDirection
    {
        Ascn,

        Descn,

        None
    }
}
