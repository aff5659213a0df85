/*
 * Identifies one of two column splitters or the reading pane's row splitter.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public enum MainLayoutElementType
{
    None,
    MiddleRightColumnGridSplitter,
    LeftMiddleColumnGridSplitter,
    ReadingPaneRowSplitter
}
