/*
 * Zoom modes: fit page, fit width, actual size, inherited or custom.
 */
using Prism.Mvvm;

namespace PDFApp.Bookmarks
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
