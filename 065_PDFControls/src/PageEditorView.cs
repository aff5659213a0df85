using System.Windows.Input;

namespace PDF.Controls
{
    /// <summary>
    /// The page view of the content editor: a page view whose content elements can be selected and
    /// moved. Holds here what the annotation views call: the step of a move by the arrow keys.
    /// </summary>
    public class PageEditorView : PagePresentationView
    {
        public PageEditorView(DocumentView documentView, PDF.Page page) : base(documentView, page)
        {
        }

        /// <summary>The layout of the page's content, loaded when first asked for.</summary>
        public PDF.PageLayout Layout => mLayout ??= Page.GetLayout(true);

        private PDF.PageLayout mLayout;

        /// <summary>One device pixel a key press, ten with Shift held.</summary>
        public static double GetMovedDelta()
        {
            return (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? 10.0 : 1.0;
        }
    }
}
