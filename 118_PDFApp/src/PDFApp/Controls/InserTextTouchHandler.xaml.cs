/*
 * Turns a mouse press on this control into a text-block insertion on the document view that Create
 * attaches. The press is marked handled only when the insertion call returns a non-null value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDFApp.Controls
{
    /// <summary>
    /// Interaction logic for InsertTextTouchHandler.xaml
    /// </summary>
    public partial class InsertTextTouchHandler : UserControl
    {
        internal PDF.Controls.DocumentView DocumentView { get; private set; }

        protected InsertTextTouchHandler()
        {
            InitializeComponent();
        }

        internal static InsertTextTouchHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertTextTouchHandler() { DocumentView = documentView };
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // The position is taken relative to the document view, so the view gets coordinates in
            // its own space. A null result lets the press fall through to base handling.
            if (this.DocumentView.InsertTextBlock(e.GetPosition(this.DocumentView)) != null)
            {
                e.Handled = true;
                return;
            }

            base.OnMouseDown(e);
        }
    }
}
