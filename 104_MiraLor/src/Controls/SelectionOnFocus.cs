/*
 * Selection and caret behaviors applied when a control gains focus, where Unchanged is value zero.
 */
namespace MiraLor.Controls
{
    public enum SelectionOnFocus
    {
        Unchanged,
        SelectAll,
        CaretToBeginning,
        CaretToEnd,
        Default,
        DefaultSelectAll
    }
}
