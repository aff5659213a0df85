/*
 * Base WPF control for in-page annotation editors: gaining focus starts an editing session, and
 * losing keyboard focus from the control and all its descendants ends it. While a session runs,
 * the editor listens to the owning document's permission-change event and passes each change to
 * the overridable OnPermissionsChanged, first with the current permissions. The host view is found
 * by walking up the visual tree whenever the visual parent changes, and is held only through a
 * weak reference; Page and Document come from it. Subclasses supply the start and stop hooks and
 * may override undo, redo and delete, which are absent by default.
 */
using PDF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDF.Controls.Annotations
{
    public abstract class AnnotationEditor : System.Windows.Controls.Control
    {
        protected abstract void OnStartEditing();
        protected abstract void OnStopEditing();

        /// <summary>
        /// The weak reference keeps the editor from holding its host view alive; the getter yields
        /// null once the view is collected or was never set.
        /// </summary>
        private System.WeakReference<PagePresentationView> mPagePresentationView = new System.WeakReference<PagePresentationView>(null);

        public AnnotationEditor()
        {
            // Delete is bound on the editor itself, so it applies when the command routes through
            // this control; OnCanExecuteDelete disables it unless overridden.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, new ExecutedRoutedEventHandler(OnDelete), new CanExecuteRoutedEventHandler(OnCanExecuteDelete)));
            // Focus must be possible because OnGotFocus is what starts an editing session.
            this.Focusable = true;
            this.IsManipulationEnabled = true;
        }

        /// <summary>
        /// Editors that don't override this report no undo support, and setting it throws.
        /// </summary>
        public virtual bool SupportsUndo { get { return false; } set { throw new NotSupportedException(); } }

        public virtual bool CanUndo { get { return false; } }
        public virtual bool CanRedo { get { return false; } }

        public virtual void Undo()
        {
            throw new NotSupportedException();
        }

        public virtual void Redo()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Tests if this input annotation has the input focus.
        /// </summary>
        public virtual bool ContainsFocus
        {
            get
            {
                // Also true when a child element holds keyboard focus, so moving focus inside the
                // editor keeps the session alive.
                return IsFocused || IsKeyboardFocusWithin;
            }
        }

        /// <summary>
        /// Reference to the view.
        /// </summary>
        internal PagePresentationView PagePresentationView { get { PagePresentationView value = null; return mPagePresentationView.TryGetTarget(out value) ? value : null; } set { mPagePresentationView.SetTarget(value); } }

        /// <summary>
        /// Gets the drag handler that manages the draggability of the editor, can be null.
        /// </summary>
        public IDragHandler DragHandler { get; internal set; }

        /// <summary>
        /// Gets the border used around the editor, can be null.
        /// </summary>
        public IBorder Border { get; set; }

        /// <summary>
        /// Indicates whether the editor is currently editing.
        /// </summary>
        public bool IsEditing { get; private set; }

        /// <summary>
        /// Indicates whether the editor allows for editing.
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                // Without a host view or page there is nothing to edit against, so the editor
                // counts as read-only.
                if (this.PagePresentationView == null) return true;
                if (this.PagePresentationView.Page == null) return true;
                if (this.PagePresentationView.IsReadOnly) return true;
                return false; ;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            StartEditing();
        }

        protected void StartEditing()
        {
            // Repeated focus events start only one session, so the permission handler is
            // subscribed once.
            if (IsEditing) return;

            IsEditing = true;

            // Document is cached here so StopEditing unsubscribes from the same document it
            // subscribed to.
            var document = Document = Page?.Document;
            if (document != null)
            {
                // Current permissions are pushed before subscribing, so the subclass starts from
                // the right state.
                OnPermissionsChanged(document.EffectivePermissions);
                document.EffectivePermissionsChanged += OnPermissionsChanged;
            }

            OnStartEditing();

            BeginEditing?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // Focus may only have moved to a child of the editor; the session ends only when focus
            // left it entirely.
            if (!ContainsFocus)
                StopEditing();
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            if (!ContainsFocus)
                StopEditing();
        }

        protected void StopEditing()
        {
            if (!IsEditing) return;

            if (Document != null)
            {
                Document.EffectivePermissionsChanged -= OnPermissionsChanged;
            }

            OnStopEditing();

            // IsEditing is cleared after OnStopEditing, so the hook still sees the session as
            // active.
            IsEditing = false;

            PagePresentationView?.ViewportCtrl.InvalidateAnnotations();

            EndEditing?.Invoke(this, EventArgs.Empty);
        }

        private void OnPermissionsChanged(object sender, object e)
        {
            // Reads permissions from the cached Document rather than from the sender.
            OnPermissionsChanged(Document.EffectivePermissions);
        }

        public event EventHandler BeginEditing;
        public event EventHandler EndEditing;

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Detaches from the old document before the host changes, so its permission events
            // stop reaching this editor.
            if (Document != null)
            {
                Document.EffectivePermissionsChanged -= OnPermissionsChanged;
                Document = null;
            }
            base.OnVisualParentChanged(oldParent);
            // The flag is reset directly rather than through StopEditing, so OnStopEditing and
            // EndEditing are not raised on reparenting.
            IsEditing = false;
            PagePresentationView = this.GetVisualParent<PagePresentationView>();
            Document = Page?.Document;
        }

        /// <summary>
        /// U.I. Helper
        /// </summary>
        internal T GetVisualParent<T>() where T : DependencyObject
        {
            // The parent is fetched before the type test, so only ancestors are checked; the
            // nearest match is returned, or null past the root.
            DependencyObject vic = this;
            while (vic != null)
            {
                vic = System.Windows.Media.VisualTreeHelper.GetParent(vic);
                if (vic is T)
                    return vic as T;
            }
            return null;
        }

        protected virtual void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
        }

        protected virtual void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        internal Page Page
        {
            get
            {
                return PagePresentationView?.Page;
            }
        }

        /// <summary>
        /// Gets the document of the annotation editor.
        /// </summary>
        internal Document Document { get; private set; }

        internal virtual void OnPermissionsChanged(Permissions permissions) { }
    }
}
