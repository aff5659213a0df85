/*
 * Base for handlers that let the user drag out a rectangle on a document view and turn it into a
 * new annotation. It relies on the inherited Dragging, StartPoint and rect members of the
 * area-selection base, and it decides where insertion is allowed, which cursor to show and what
 * happens once an area is chosen. Subclasses supply only CreateAnnotationView. The created view is
 * focused and given the dragged rectangle, grown to at least 20 by 20, and then the rubber-band
 * rectangle is hidden.
 */
using OfficeSuite.Localization;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFCommon.Controls
{
    public abstract class InsertAnnotationHandlerBase : InsertAreaHandlerBase
    {
        protected InsertAnnotationHandlerBase(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {
        }

        protected abstract PDF.Controls.Annotations.AnnotationView CreateAnnotationView(Point startPoint);

        public override bool IsInsertingAnnotation
        {
            get
            {
                return true;
            }
        }

        protected override bool CanInsertRect(Point point)
        {
            return DocumentView.CanInsertObjectAtPoint(point);
        }

        /// <summary>
        /// In an editable view the cursor is a cross while dragging, or when the pointer is over a
        /// spot where an object may be inserted, and a no-entry cursor elsewhere. The event is
        /// marked handled in each of these cases. Read-only views fall back to the base cursor
        /// handling.
        /// </summary>
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            if (!DocumentView.IsReadOnly)
            {
                if (Dragging)
                {
                    e.Cursor = Cursors.Cross;
                    e.Handled = true;
                }
                else
                {
                    if (DocumentView.CanInsertObjectAtPoint(e.GetPosition(DocumentView)))
                    {
                        e.Cursor = Cursors.Cross;
                        e.Handled = true;
                    }
                    else
                    {
                        e.Cursor = Cursors.No;
                        e.Handled = true;
                    }
                }
            }
            else
            {
                base.OnQueryCursor(e);
            }
        }

        protected override void OnAreaSelected()
        {
            PDF.Controls.Annotations.AnnotationView newView = CreateAnnotationView(StartPoint);
            // When no view is created, the method returns before the rubber-band rectangle is
            // collapsed, so the rectangle stays visible.
            if (newView == null)
            {
                return;
            }

            if (!newView.IsFocused)
            {
                newView.Focus();
            }

            Point ptRect = new Point(Canvas.GetLeft(rect), Canvas.GetTop(rect));
            Size sizeRect = new Size(rect.Width, rect.Height);
            // Enforces a 20-unit minimum in each direction so a click or a tiny drag still gives a
            // usable annotation; for example, a 5 by 40 drag becomes 20 by 40.
            sizeRect.Width = Math.Max(sizeRect.Width, 20);
            sizeRect.Height = Math.Max(sizeRect.Height, 20);
            DocumentView.SetAnnotationRect(newView, new Rect(ptRect, sizeRect));

            this.rect.Visibility = Visibility.Collapsed;
        }
    }
}
