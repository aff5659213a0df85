/*
 * Lists the zoom modes of a bookmark destination; GoToActionViewModel maps destination types onto
 * these modes.
 */
namespace PDFCommon.Bookmarks
{
    public enum PageZoom
    {
        FitPage,
        FitWidth,
        ActualSize,
        Inherited,
        Custom,
    }
}
