using System;
using System.IO;
using System.Windows;
using System.Windows.Ink;
using PDF;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    using Point = System.Windows.Point;
    /// <summary>
    /// Represents the drawing of Link annotation
    /// </summary>
    public class LinkAnnotationView : AnnotationView
    {
        /// <summary>
        /// The link cursor marks the whole annotation as clickable.
        /// </summary>
        internal LinkAnnotationView()
        {
            this.Cursor = Cursors.Link;
        }
        /// <summary>
        /// Simulates click on the annotation
        /// </summary>
        public void OpenLink()
        {
            ((Annotation as LinkAnnotation)).Click();
        }
        /// <summary>
        /// Gets URI if Annotation's <see cref="Action"/> is a <see cref="ActionURI"/>
        /// </summary>
        public string Uri
        {
            // Returns null when the annotation is not a link or its action is anything other than
            // a URI action.
            get
            {
                if ((Annotation as LinkAnnotation)?.Action is ActionURI uriAction)
                {
                    return uriAction.URI;
                }
                return null;
            }
        }
        /// <summary>
        /// Gets Annotation's action
        /// </summary>
        public PDF.Action Action
        {
            get
            {
                return (Annotation as LinkAnnotation)?.Action;
            }
        }
        /// <summary>
        /// The graphic highlighting selected annotation`s active area
        /// </summary>
        public AnnotationHighlightMode HighlightMode
        {
            get
            {
                return ((Annotation as LinkAnnotation)).HighlightMode;
            }
            set
            {
                ((Annotation as LinkAnnotation)).HighlightMode = value;
            }
        }
        /// <summary>
        /// Sets URI as Annotation's <see cref="Action"/>
        /// </summary>
        public void SetAction(string uri)
        {
            (Annotation as LinkAnnotation).Action = ActionURI.Create(Document, uri, false);
        }
        /// <summary>
        /// Sets Annotation's <see cref="Action"/> to go to specified location on specified page.
        /// </summary>
        public void SetAction(int page)
        {
            LinkAnnotation annot = (Annotation as LinkAnnotation);
            // The target is the page view's device origin turned into user space, so the jump
            // lands at the top-left of the current view.
            PDF.Point pt = PagePresentationView.UserPoint(new Point(0, 0));
            annot.Action = ActionGoTo.CreateXYZ(Document, Document.GetPageId(page), pt.x, pt.y, null);
        }
        /// <summary>
        /// The base handling runs first, then the link action fires.
        /// </summary>
        internal override void OnClick()
        {
            base.OnClick();
            ((Annotation as LinkAnnotation)).Click();
        }

        public void SetAction(ActionSequence actionSequence, PDF.Document document)
        {
            LinkAnnotation annot = (Annotation as LinkAnnotation);
            // A null or empty sequence clears the action instead of storing an empty composite.
            if (actionSequence == null || actionSequence.Count() == 0)
            {
                annot.Action = null;
            }
            else
            {
                annot.Action = actionSequence.CreateCompositeAction(document);
            }
        }

        /// <summary>
        /// Initiates deletion of this annotation.
        /// Annotation's properies should be saved on deletion, if any were changed. It's the responsibility of the specific annotation to maintain this.
        /// </summary>
        public void Delete()
        {
            PagePresentationView.DeleteAnnotation(this);
        }
        /// <summary>
        /// Handles Delete key
        /// </summary>
        protected override void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            Delete();
            e.Handled = true;
        }
        protected override void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is only offered when the view sits on a page and the annotation is neither
            // read-only nor locked.
            e.CanExecute = (PagePresentationView != null) && (!IsReadOnly) && (!IsLocked);
            e.Handled = true;
        }
    }

}
