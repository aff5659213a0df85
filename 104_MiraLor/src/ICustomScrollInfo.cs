/*
 * Describes page-based scrolling: page size and count, a settable current page, and viewport
 * updates from two rectangles.
 */
using System.Windows;

namespace MiraLor
{
    public interface ICustomScrollInfo
    {
        Size PageSize { get; }

        int CurrentPage { get; set; }

        int PageCount { get; }

        void SetDocumentViewPort(Rect documentViewPort, Rect uiPosition);
    }
}
