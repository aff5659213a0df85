/*
 * Adds markup-annotation behaviour to an annotation view: title and subject edits that repaint,
 * access to the page's popout, clipboard copy and cut, deletion through the page view, and a
 * read-only state taken from document permissions. Copy and cut serialize the annotation via the
 * page and store the buffer on the clipboard under ContentType. Errors from copy and cut are shown
 * in a message box.
 */
using PDF;
using System;
using System.Windows;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    public class MarkupAnnotationView : AnnotationView
    {
        /// <summary>
        /// Clipboard format key used by copy and cut.
        /// </summary>
        public static readonly string ContentType = "application/x-quarefen-pdf-markup-annotation";

        public MarkupAnnotationView()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy, OnCanExecuteCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnCut, OnCanExecuteCut));
        }

        /// <summary>
        /// Null when the underlying annotation is not a markup annotation; members that dereference
        /// it then throw.
        /// </summary>
        private MarkupAnnotation MarkupAnnotation
        {
            get { return Annotation as MarkupAnnotation; }
        }

        public string Date
        {
            get
            {
                return MarkupAnnotation.Date;
            }
        }

        public string Title
        {
            get
            {
                return MarkupAnnotation.Title;
            }
            set
            {
                // Equal values return early, so no repaint happens.
                if (value == MarkupAnnotation.Title)
                {
                    return;
                }
                MarkupAnnotation.Title = value;
                InvalidateContent();
            }
        }

        public string Subject
        {
            get
            {
                return MarkupAnnotation.Subject;
            }
            set
            {
                if (value == MarkupAnnotation.Subject)
                {
                    return;
                }
                MarkupAnnotation.Subject = value;
                InvalidateContent();
            }
        }

        public PopoutView PopoutView
        {
            get
            {
                // Null when the view is not attached to a page view.
                if (PagePresentationView == null)
                {
                    return null;
                }
                return PagePresentationView.PopoutView;
            }
        }

        private void OnCopy(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                var buffer = PagePresentationView.Page.CopyAnnotation(Annotation);
                System.Windows.Clipboard.SetData(ContentType, buffer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Cut copies first, so deletion runs only after the clipboard was set; a failed copy
        /// leaves the annotation in place.
        /// </summary>
        protected virtual void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                var buffer = PagePresentationView.Page.CopyAnnotation(Annotation);
                System.Windows.Clipboard.SetData(ContentType, buffer);
                PagePresentationView.DeleteAnnotation(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Exceptions from deletion are caught without any message.
        /// </summary>
        protected override void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                PagePresentationView.DeleteAnnotation(this);
            }
            catch (Exception)
            {

            }
        }


        protected override void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = PagePresentationView != null && !IsReadOnly && !IsLocked;
            e.Handled = true;
        }

        /// <summary>
        /// Quick-sign annotations and text markup annotations cannot be copied, and copying also
        /// needs an attached page view.
        /// </summary>
        protected void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            if (Annotation.IsMaskedAsQuickSign)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = PagePresentationView != null && !(Annotation is TextMarkupAnnotation);
        }

        /// <summary>
        /// Cut needs everything copy needs, plus an annotation that is neither read-only nor
        /// locked.
        /// </summary>
        protected void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            if (IsReadOnly || IsLocked)
            {
                e.CanExecute = false;
                return;
            }
            OnCanExecuteCopy(sender, e);
        }

        public override bool IsReadOnly { get { return base.IsReadOnly || mIsReadOnly; } }

        private bool mIsReadOnly;
        internal override void OnPermissionsChanged(Permissions permissions)
        {
            base.OnPermissionsChanged(permissions);
            // Becomes read-only when the permissions lack annotation modification, except for
            // annotations marked as quick sign.
            mIsReadOnly = !IsMarkedAsQuickSign && (permissions & Permissions.AnnotationsModify) == 0;
            OnIsReadOnlyChanged();
        }

        /// <summary>
        /// Closes the page's popout before the base stops editing; this does nothing when detached.
        /// </summary>
        protected override void OnStopEditing()
        {
            PagePresentationView?.ClosePopout();
            base.OnStopEditing();
        }
    }
}
