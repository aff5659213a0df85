/*
 * Provides the form-design view of a widget annotation, exposing the widget's and field's editable
 * properties (colors, flags, captions, rotation, names) for binding. A change of FieldName becomes
 * a restructuring of the document's form. The coerce callback rejects names that CanUseName
 * disallows. The change callback then moves the field, recreates it under the new name, or
 * attaches the widget to an existing field with that name, pushing a document state after each.
 * Mouse events are not posted to the document, hidden annotations are shown, and delete and
 * read-only rules follow the form modify and delete permissions.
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
    public partial class WidgetEditView : WidgetView
    {
        /// <summary>
        /// Template part that gets this view as DataContext, so its bindings read these properties.
        /// </summary>
        private WidgetEditOverlay overlay;
        /// <summary>
        /// Starts as null. OnAnnotationChanged loads it from the field's full name, and each
        /// accepted change restructures the form through FieldName_PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(
                nameof(FieldName),
                typeof(string),
                typeof(WidgetEditView),
                new PropertyMetadata(null,
                    FieldName_PropertyChanged,
                    FieldName_CoerceValue));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        /// <summary>
        /// Keeps a proposed name only if it is the field's current full name or CanUseName accepts
        /// it. Otherwise, and when there is no field, it returns UnsetValue, so WPF keeps the
        /// previous value and no restructuring happens.
        /// </summary>
        private static object FieldName_CoerceValue(DependencyObject d, object baseValue)
        {
            WidgetEditView obj = d as WidgetEditView;
            var field = obj.Widget?.Field;
            if (field == null)
            {
                return DependencyProperty.UnsetValue;
            }
            if (field.FullName == baseValue as string)
            {
                return baseValue;
            }
            if (obj.CanUseName(baseValue as string))
            {
                return baseValue;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Decides whether this widget may carry a full name. A name no field uses is free. An
        /// existing field must be of the same class; buttons must also match in push and radio
        /// kind, and choices in combo kind. Signature fields never share a name. For example, a
        /// check box widget cannot join an existing radio button field.
        /// </summary>
        public bool CanUseName(string fieldName)
        {
            var field = Widget?.Field;
            if (field == null)
            {
                return false;
            }

            var foundField = Document.Form.FindField(fieldName);
            if (foundField == null)
            {
                return true;
            }

            if (foundField.GetType() != field.GetType())
            {
                return false;
            }

            if (field is ButtonFormField bfield)
            {
                var otherBfield = foundField as ButtonFormField;
                if (bfield.IsPushButton != otherBfield.IsPushButton ||
                    bfield.IsRadioButton != otherBfield.IsRadioButton)
                {
                    return false;
                }
            }
            else if (field is ChoiceFormField cfield)
            {
                var otherCfield = foundField as ChoiceFormField;
                if (cfield.IsCombo != otherCfield.IsCombo)
                {
                    return false;
                }
            }
            else if (field is SignatureFormField)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies an accepted name. If no field has it, a single-widget field is moved to the
        /// name, while a field with several widgets gets a new field of the same kind for this
        /// widget alone. If a field already has the name, the widget joins it.
        /// </summary>
        private static void FieldName_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            WidgetEditView widget = obj as WidgetEditView;
            var field = widget.Widget.Field;

            // Returns when the name equals the current full name, which covers the value set in
            // OnAnnotationChanged, so loading a widget leaves the form unchanged.
            if (widget.FieldName == field.FullName)
            {
                return;
            }
            var found = widget.Document.Form.FindField(widget.FieldName);
            if (found == null)
            {
                // With more than one widget on the field, a new field is created for this widget
                // instead of moving the shared field.
                if (field.WidgetsCount > 1)
                {
                    if (field is ButtonFormField)
                    {
                        found = widget.Document.Form.AddField(FormFieldType.Button, widget.FieldName);
                    }
                    else if (field is TextFormField)
                    {
                        found = widget.Document.Form.AddField(FormFieldType.Text, widget.FieldName);
                    }
                    else if (field is ChoiceFormField)
                    {
                        found = widget.Document.Form.AddField(FormFieldType.Choice, widget.FieldName);
                    }
                    else
                    {
                        // Signature and other field kinds are not split and raise
                        // NotSupportedException.
                        throw new NotSupportedException("Unexpected field type");
                    }
                    widget.Widget.Field = found;
                    widget.SaveChanges();
                    widget.Document.PushState();
                    return;
                }
                widget.Document.Form.MoveField(field, widget.FieldName);
                widget.Document.PushState();
            }
            else
            {
                widget.Widget.Field = found;
                widget.SaveChanges();
                // The old field is removed only when reassignment has left it with no widgets;
                // otherwise it stays with its remaining widgets.
                if (field.WidgetsCount == 0)
                {
                    widget.Document.Form.RemoveField(field);
                }
                widget.Document.PushState();
            }
        }

        public WidgetEditView()
            : base()
        {
            // A move cursor, where WidgetView uses a link cursor.
            Cursor = Cursors.SizeAll;
            ForceFragmentLoading = true;
            AnnotationInset = 10;
            DefaultStyleKey = typeof(WidgetEditView);
        }
        
        public override void OnApplyTemplate()
        {
            // The template must contain EditOverlay.
            overlay = GetTemplateChild("EditOverlay") as WidgetEditOverlay;
            overlay.DataContext = this;
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Movable unless the Locked flag bit is set; other flag bits do not matter.
        /// </summary>
        public override bool IsAnnotationMovable
        {
            get
            {
                if ((this.Annotation.Flags & AnnotationFlags.Locked) == AnnotationFlags.Locked)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsWidgetLocked
        {
            get
            {
                return Widget.IsLocked;
            }
            set
            {
                Widget.IsLocked = value;
            }
        }

        public AnnotationFlags Flags
        {
            get
            {
                return Widget.Flags;
            }
            set
            {
                Widget.Flags = value;
            }
        }

        public PDF.Action Action
        {
            get { return Widget.Action; }
            set { Widget.Action = value; }
        }

        public bool IsUnknown
        {
            get
            {
                return Widget.IsUnknown;
            }
        }

        /// <summary>
        /// Converts between the widget's Rgb and a WPF Color, and null clears the color. Alpha is
        /// dropped: alpha 128 with RGB (255, 0, 0) is stored as Rgb(255, 0, 0) and reads back
        /// opaque.
        /// </summary>
        public Color? BackgroundColor
        {
            get
            {
                var c = Widget.BackgroundColor;
                if (c != null)
                {
                    return System.Windows.Media.Color.FromRgb(c.Value.R, c.Value.G, c.Value.B);
                }
                return null;
            }
            set
            {
                if (!value.HasValue)
                {
                    Widget.BackgroundColor = null;
                    return;
                }
                var c = value.Value;
                Widget.BackgroundColor = new PDF.Rgb(c.R, c.G, c.B);
            }
        }

        /// <summary>
        /// Same conversion and null handling as BackgroundColor.
        /// </summary>
        public Color? BorderColor
        {
            get
            {
                var c = Widget.BorderColor;
                if (c != null)
                {
                    return System.Windows.Media.Color.FromRgb(c.Value.R, c.Value.G, c.Value.B);
                }
                return null;
            }
            set
            {
                if (!value.HasValue)
                {
                    Widget.BorderColor = null;
                    return;
                }
                var c = value.Value;
                Widget.BorderColor = new Rgb(c.R, c.G, c.B);
            }
        }

        public RichTextStyle DefaultStyle
        {
            get
            {
                return Widget.GetDefaultStyle();
            }
            set
            {
                Widget.SetDefaultStyle(value);
            }
        }

        public string AppearanceStateOn
        {
            get
            {
                return Widget.AppearanceStateOn;
            }
            set
            {
                Widget.AppearanceStateOn = value;
            }
        }

        /// <summary>
        /// The widget's field's own name, the last part of its full name; setting it renames the field as FieldName
        /// does, keeping the names of its parents.
        /// </summary>
        public string PartialName
        {
            get
            {
                return Field?.PartialName;
            }
            set
            {
                string fullName = Field.FullName;
                // The prefix is the full name minus the partial name's length. For full name
                // "a.b.c" with partial name "c" the prefix is "a.b.", so setting "d" proposes
                // "a.b.d", which then passes through the FieldName coercion.
                string parents = fullName.Substring(0, fullName.Length - Field.PartialName.Length);
                FieldName = parents + value;
            }
        }

        public bool IsFieldReadOnly
        {
            get
            {
                return Field.IsReadOnly;
            }
            set
            {
                Field.IsReadOnly = value;
            }
        }

        public bool IsRequired
        {
            get
            {
                return Field.IsRequired;
            }
            set
            {
                Field.IsRequired = value;
            }
        }

        /// <summary>
        /// The value that a reset of the form gives the widget's field.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return Field.DefaultValue;
            }
            set
            {
                Field.DefaultValue = value;
            }
        }

        public string NormalCaption
        {
            get
            {
                return Widget.NormalCaption;
            }
            set
            {
                Widget.NormalCaption = value;
            }
        }

        public void SetPushButtonIcon(ObjectId id)
        {
            Widget.SetPushButtonIcon(id);
        }
        
        public void ClearPushButtonIcon()
        {
            Widget.ClearPushButtonIcon();
        }

        public bool IsText
        {
            get
            {
                return Widget.IsTextWidget;
            }
        }

        public bool IsCheckBox
        {
            get
            {
                return Widget.IsCheckBoxWidget;
            }
        }

        public bool IsRadioButton
        {
            get
            {
                return Widget.IsRadioButtonWidget;
            }
        }

        public bool IsPushButton
        {
            get
            {
                return Widget.IsPushButtonWidget;
            }
        }

        public bool IsSignatureWidget
        {
            get
            {
                return Widget.IsSignatureWidget;
            }
        }

        public bool IsButtonWidget
        {
            get
            {
                return Widget.IsButtonWidget;
            }
        }

        public bool IsComboWidget
        {
            get
            {
                return Widget.IsComboWidget;
            }
        }

        public bool IsListWidget
        {
            get
            {
                return Widget.IsListWidget;
            }
        }

        public AnnotationHighlightMode HighlightMode
        {
            get
            {
                return Widget.HighlightMode;
            }
            set
            {
                Widget.HighlightMode = value;
            }
        }

        /// <summary>
        /// Reports the content rotation relative to the page's rotation of the annotation,
        /// normalized to 0 through 359. For example, content 90 with annotation 180 gives -90,
        /// which becomes 270. The setter adds the annotation rotation back without normalizing.
        /// </summary>
        public int ContentRotation
        {
            get
            {
                int rotation = Widget.ContentRotation - Page.AnnotationRotation(Widget);
                rotation %= 360;
                if (rotation < 0)
                {
                    rotation += 360;
                }
                return rotation;
            }
            set
            {
                Widget.ContentRotation = value + Page.AnnotationRotation(Widget);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            InvalidateContent();
        }

        /// <summary>
        /// Unlike WidgetView, the view is enabled whenever a widget exists, even for a read-only
        /// field. FieldName is resynced to the field's full name, which the change callback treats
        /// as no change.
        /// </summary>
        internal override void OnAnnotationChanged()
        {
            base.OnAnnotationChanged();

            IsEnabled = Widget != null;
            FieldName = Widget?.Field?.FullName;
            InvalidateVisual();
        }

        /// <summary>
        /// Closes any popout in the document view and does not call the base.
        /// </summary>
        internal override void StartDragging()
        {
            this.PagePresentationView.DocumentView.ClosePopout();
        }

        protected override void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is offered when the view is on a page, the widget is writable or unknown, and
            // the document can hold both delete permissions. The permissions themselves are
            // ensured in OnDelete.
            e.CanExecute = (this.PagePresentationView != null) && ((!IsReadOnly) || Widget.IsUnknown) && Document.CanHavePermissions(RequiredDeletePermissions);
            e.Handled = true;
        }

        public bool IsEditAllowed
        {
            get
            {
                // Unknown widgets are never editable; otherwise editing needs the form modify
                // permission to be granted.
                if (IsUnknown)
                {
                    return false;
                }
                return Document.PermissionsGranted(Permissions.FormModify);
            }
        }

        private static Permissions RequiredDeletePermissions => Permissions.AnnotationsDelete | Permissions.FormDelete;

        protected override void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletion runs only after EnsurePermissions succeeds. An exception from
            // DeleteAnnotation is shown in a message box rather than propagated.
            if (PermissionsHelper.EnsurePermissions(this, Document, RequiredDeletePermissions))
            {
                e.Handled = true;
                try
                {
                    this.PagePresentationView.DeleteAnnotation(this);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        internal override void OnPermissionsChanged(Permissions permissions)
        {
            base.OnPermissionsChanged(permissions);

            // Replaces WidgetView's rule: read-only here follows the form modify permission
            // instead of form fill-in, and unknown widgets are always read-only.
            mIsReadOnly = (permissions & Permissions.FormModify) == 0 || Widget.IsUnknown;
            OnIsReadOnlyChanged();
        }

        public override bool IsShowHiddenAnnotations => true;

        public bool IsListbox => Widget.IsListWidget;
        public bool IsDropdown => Widget.IsComboWidget;
        /// <summary>
        /// Presses and releases are never posted to the document as form events in this view.
        /// </summary>
        protected override bool ShouldPostMouseEvents()
        {
            return false;
        }

        public Form Form
        {
            get
            {
                return Document?.Form;
            }
        }
    }
}
