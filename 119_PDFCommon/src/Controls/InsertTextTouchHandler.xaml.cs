/*
 * Turns clicks on a document view into new text blocks: a mouse-down asks the view to insert one
 * at the pointer in a fixed black, normal-weight, 10-point style. The cursor shows an I-beam where
 * insertion is possible and a "no" cursor elsewhere.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace PDFCommon.Controls
{
    public partial class InsertTextTouchHandler
    {
        internal PDF.Controls.DocumentView DocumentView { get; private set; }

        /// <summary>
        /// Protected so that outside code goes through Create, which supplies the DocumentView that
        /// both handlers dereference.
        /// </summary>
        protected InsertTextTouchHandler()
        {
            this.InitializeComponent();
        }

        public static InsertTextTouchHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertTextTouchHandler { DocumentView = documentView };
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            try
            {
                // A null result means nothing was inserted, so the event is left unhandled and
                // falls through to the base call below.
                if (this.DocumentView.InsertTextBlock(e.GetPosition(this.DocumentView), new PDF.RichTextStyle { FontStyle = PDF.FontStyle.Normal, FontWeight = FontWeights.Normal.ToOpenTypeWeight(), FontStretch = PDF.Controls.Host.FontStretchToPercentage(FontStretches.Normal), FontSize = 10d, Color = new PDF.Rgb(Colors.Black.R, Colors.Black.G, Colors.Black.B) }) != null)
                {
                    // Mark event as handled so that we don't forward it down
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // After the error is reported, the event still reaches the base handler.
                PDFApplication.HandleError(ex, true);
            }

            base.OnMouseDown(e);
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            if (this.DocumentView.CanInsertObjectAtPoint(e.GetPosition(this.DocumentView)))
            {
                e.Cursor = Cursors.IBeam;

                // Mark event as handled so that we don't forward it down
                e.Handled = true;
            }
            else
            {
                e.Cursor = Cursors.No;
                base.OnQueryCursor(e);
            }
        }
    }
}
