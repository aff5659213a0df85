/*
 * Base view for form field widget annotations. It renders the widget's normal appearance, tints
 * fields that can be filled with a highlight, and posts mouse down and up events to the document.
 * Read-only state combines the base view's state with a flag derived from the fill-in permission,
 * and OnIsReadOnlyChanged runs whenever that flag is recomputed or the template is applied with a
 * document. Subclasses change posting through ShouldPostMouseEvents and the permission rule
 * through OnPermissionsChanged.
 */
using PDF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Colors = System.Windows.Media.Colors;
using PDF.Controls.Helpers;

namespace PDF.Controls.Annotations
{
    using Rect = System.Windows.Rect;
    public class WidgetView : AnnotationView
    {
        /// <summary>
        /// Permission-derived part of IsReadOnly, set in OnPermissionsChanged, where subclasses may
        /// replace the rule.
        /// </summary>
        protected bool mIsReadOnly;
        
        public WidgetView()
            : base()
        {
            Cursor = Cursors.Link;
            ForceFragmentLoading = true;
        }

        protected WidgetAnnotation Widget => Annotation as WidgetAnnotation;

        public PDF.FormField Field
        {
            get
            {
                return Widget?.Field;
            }
            set
            {
                Widget.Field = value;
            }
        }

        public string AlternateName
        {
            get
            {
                return Widget.Field?.AlternateName;
            }
            set
            {
                Widget.Field.AlternateName = value;
            }
        }

        /// <summary>
        /// Set when a mouse down is posted and cleared when the pointer leaves. A mouse up is
        /// posted only while it is set and the view is no longer pressed.
        /// </summary>
        private bool PostMouseUp = false;
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (ShouldPostMouseEvents() && !IsPressed && PostMouseUp)
            {
                try
                {
                    Document?.Post(new MouseUpEvent(Widget));
                }
                catch (Exception ex)
                { 
                    // A failed post is traced rather than thrown, so the base mouse up handling
                    // still runs.
                    System.Diagnostics.Trace.TraceError("Posting mouse up event failed: " + ex);
                }
            }
            base.OnMouseLeftButtonUp(e);
        }

        public override PDF.Annotation.AppearanceMode GetAppearanceMode()
        {
            return PDF.Annotation.AppearanceMode.Normal;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            if (ShouldPostMouseEvents())
            {
                Document?.Post(new MouseDownEvent(Widget));
                PostMouseUp = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Mouse up messes up Javascript and annotation appearance if mouse moves out between mouse down and mouse up!
            PostMouseUp = false;
        }

        protected virtual bool ShouldPostMouseEvents()
        {
            return true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (IsHighlighted)
            {
                drawingContext.DrawRectangle(new SolidColorBrush(PdfColors.WidgetHighlight), null, new Rect(RenderSize));
            }
        }

        public virtual bool IsHighlighted
        {
            get
            {
                // No highlight while editing, or when the field is missing or read-only.
                return !IsEditing && (Widget.Field != null) && !Widget.Field.IsReadOnly;
            }
        }

        internal override void OnAnnotationChanged()
        {
            base.OnAnnotationChanged();

            // Disabled when there is no widget, no field, or a read-only field.
            IsEnabled = ((Widget != null) && (Widget.Field != null) && (!Widget.Field.IsReadOnly));
            InvalidateVisual();
        }

        internal override void OnPermissionsChanged(Permissions permissions)
        {
            base.OnPermissionsChanged(permissions);

            mIsReadOnly = (permissions & Permissions.FormFillIn) == 0;
            OnIsReadOnlyChanged();
        }

        public override bool IsReadOnly
        {
            get
            {
                return base.IsReadOnly || mIsReadOnly;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Document != null)
            {
                OnIsReadOnlyChanged();
            }
        }
    }
}
