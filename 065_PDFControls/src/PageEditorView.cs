using System.Windows.Input;
using PDF.Controls.Annotations;

namespace PDF.Controls
{
    /// <summary>
    /// The page view of the content editor: a page view whose content elements can be selected and
    /// moved, and whose annotations are annotated, edited as form fields or left alone, as its
    /// AnnotationsMode says. Holds here what the annotation views and the pages' provider call.
    /// </summary>
    public class PageEditorView : PagePresentationView
    {
        private AnnotationsMode mAnnotationsMode;

        /// <summary>The kinds of page content that the pointer edits (none while text is selected).</summary>
        internal PageContentEditingMode EditingMode { get; set; }

        /// <summary>
        /// What the page's annotations are: annotations to fill and annotate, form fields to edit
        /// (EditForm: a widget's view is its WidgetEditView) or nothing to act on (None, while the
        /// content is edited); a change makes their views again.
        /// </summary>
        public AnnotationsMode AnnotationsMode
        {
            get { return mAnnotationsMode; }
            set
            {
                if (mAnnotationsMode == value)
                    return;
                mAnnotationsMode = value;
                ReloadAnnotations();
            }
        }

        protected override AnnotationView CreateAnnotationView(PDF.Annotation annotation)
        {
            if (AnnotationsMode == AnnotationsMode.None)
                return null;
            if (AnnotationsMode == AnnotationsMode.EditForm && annotation is PDF.WidgetAnnotation)
                return new WidgetEditView();
            return base.CreateAnnotationView(annotation);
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
