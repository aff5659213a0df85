/*
 * Lets the user drag a rectangle on one page of the document view to choose a crop area. A
 * rectangle can start only over a page, and that page is remembered. It can grow only while the
 * pointer stays over the same page. On completion, the rectangle is converted to page coordinates,
 * the layer removes itself, and the crop dialog opens for that page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cursors = System.Windows.Input.Cursors;
using PdfPage = global::PDF.Page;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Color = System.Windows.Media.Color;
using OfficeSuite.Localization;
using PDFCommon.Controls;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs;
using PDF.Controls;

namespace PDFEditorApp.Controls.Crop
{
    public class SelectCropAreaHandler : InsertAreaHandlerBase
    {
        /// <summary>
        /// Set by CanInsertRect and compared in CanExtendRect, so the selection stays on the page
        /// where it began.
        /// </summary>
        private PDF.Page selectedPage;

        public SelectCropAreaHandler(DocumentView documentView) : base(documentView)
        {
            documentView.Focus();
        }

        public override string TooltipText => LocalizersRegistry.Localize("SelectCropAreaTooltip");

        /// <summary>
        /// The value is ARGB: black at alpha 0x30, about 19% opacity. A new brush is built on each
        /// read.
        /// </summary>
        public override SolidColorBrush SelectionColor => new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000")) ;

        protected override void OnAreaSelected()
        {
            // The selection shape's Canvas position and size give the selection in view
            // coordinates before conversion to PDF space.
            Point leftTopCorner = new Point(Canvas.GetLeft(rect), Canvas.GetTop(rect));
            Size size = new Size(rect.Width, rect.Height);
            Rect windowRect = new Rect(leftTopCorner, size);
            PdfPage pdfPage = this.selectedPage;

            var pdfRect = this.DocumentView.GetPdfRect(windowRect, pdfPage);

            // The layer is removed before the dialog opens, so the selection overlay is gone while
            // the dialog shows.
            this.DocumentView.RemoveLayer(this);

            PdfEditorDialogService dialogs = new PdfEditorDialogService();
            // PageRange gets a 1-based page number: the page at index 0 becomes page 1.
            dialogs.ShowCropDialog(new CropDialogParameters(new List<PageRange> { new PageRange(this.DocumentView.Pages.IndexOf(pdfPage) + 1) }, pdfRect));
        }

        protected override bool CanInsertRect(Point point)
        {
            this.selectedPage = this.DocumentView.GetPage(point);
            return this.selectedPage != null;
        }

        protected override bool CanExtendRect(Point point)
        {
            // Returns false over a gap between pages or over another page, which stops the
            // rectangle from growing there.
            return this.DocumentView.GetPage(point) == this.selectedPage;
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            // Off a page the event is left unhandled, so other handlers choose the cursor.
            bool cursorOverPage = this.DocumentView.GetPage(e.GetPosition(this)) != null;
            if (cursorOverPage)
            {
                e.Cursor = Cursors.Cross;
                e.Handled = true;
            }
        }
    }
}
