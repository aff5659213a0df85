/*
 * Names the grid splitters of the main layout; None is zero.
 */
namespace GalreRex.Mail.Wpf.Core
{
    public enum MainLayoutElementType
    {
        None = 0,
        MiddleRightColumnGridSplitter,
        LeftMiddleColumnGridSplitter,
        ReadingPaneRowSplitter
    }
}
