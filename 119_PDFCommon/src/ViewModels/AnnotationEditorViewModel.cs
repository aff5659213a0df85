/*
 * Exposes an AnnotationView's color and border width for binding, and records each change as a
 * default for the view model's AnnotationEditorType. Defaults sit in two layers shared by all
 * instances. The first is a static in-memory dictionary keyed by editor type and then property
 * name, and every setter writes to it. The second is an AnnotationDefaultProperties object loaded
 * once from a file in the user configuration folder. GetDefultPropery reads the memory layer
 * first, then the file-backed layer, then returns the caller's fallback. Only StoreDefaultProperty
 * and StoreDefaultProperties write to the file-backed layer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using MiraLor.Controls.Dialogs;
using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    public class AnnotationEditorViewModel : ILineThicknessImplementer, INotifyPropertyChanged
    {
        /// <summary>
        /// Range and step that SetOtherBorderWidth passes to LineThicknessDialog; nothing in this
        /// class clamps BorderWidth to them.
        /// </summary>
        private const double PdfMinimumLineThickness = 1;
        private const double PdfMaximumLineThickness = 12;
        private const double PdfLineThickessStep = 0.5;
        private const string DefaultPropertiesFileName = "defaults.dat";
        public static readonly string ColorPropertyName = "Color";
        public static readonly string BorderWidthPropertyName = "BorderWidth";

        public static readonly Color DefaultPenColor = Color.FromRgb(244, 67, 54);

        /// <summary>
        /// Created by the first SetDefaultProperty call and null until then, which is why
        /// GetDefultPropery checks it for null before reading.
        /// </summary>
        private static Dictionary<AnnotationEditorType, Dictionary<string, object>> mDefaultProperties;
        private static AnnotationDefaultProperties _annotationDefaults;

        protected AnnotationView Editor { get; private set; }

        public AnnotationEditorViewModel(AnnotationEditorType type, AnnotationView editor)
        {
            Editor = editor;
            EditorType = type;
        }

        public virtual Color Color
        {
            get
            {
                // An editor with no color reads as Transparent; the setter maps Transparent back
                // to null, so the two directions agree.
                return Editor.Color ?? Colors.Transparent;
            }
            set
            {
                Color? newColor = null;
                if(value != Colors.Transparent) {
                    newColor = value;
                }
                Color? oldColor = Editor.Color;
                // Returns early when both colors are null or both hold the same value. Example:
                // the editor has no color and Transparent is assigned, so newColor is null, the
                // test passes, and no default is recorded and no event fires.
                if ((oldColor.HasValue == newColor.HasValue) && (!oldColor.HasValue || (oldColor.GetValueOrDefault() == newColor.GetValueOrDefault())))
                {
                    return;
                }
                Editor.Color = newColor;
                // Records the incoming value, Transparent included, in the in-memory layer only.
                SetDefaultProperty(this.EditorType, ColorPropertyName, value);
                OnPropertyChanged(ColorPropertyName);
            }
        }

        public Color GetDefaultColor(Color defaultValue)
        {
            return GetDefultPropery(this.EditorType, ColorPropertyName, defaultValue);
        }


        public virtual double BorderWidth
        {
            get
            {
                return Editor.BorderWidth;
            }

            set
            {
                // Unlike Color, there is no equality check, so every assignment records the
                // default and raises PropertyChanged.
                Editor.BorderWidth = value;
                SetDefaultProperty(this.EditorType, BorderWidthPropertyName, value);
                OnPropertyChanged(BorderWidthPropertyName);
            }
        }

        private ICommand mSetBorederWidthCommand;

        public ICommand SetBorderWidthCommand
        {
            get
            {
                if (mSetBorederWidthCommand == null)
                {
                    mSetBorederWidthCommand = new DelegateCommand((param) =>
                    {
                        // The command parameter must be a boxed double, or this cast throws
                        // InvalidCastException.
                        BorderWidth = (double)param;
                    });
                }
                return mSetBorederWidthCommand;
            }
        }

        private void SetOtherBorderWidth(object currentThickness)
        {
            // Non-double parameters are ignored; beyond this check the value is not read, because
            // the dialog works on this object through ILineThicknessImplementer.
            if (!(currentThickness is double))
            {
                return;
            }

            var dlg = new LineThicknessDialog(PdfMinimumLineThickness, PdfMaximumLineThickness, PdfLineThickessStep, this);
            dlg.ShowDialog();
        }

        private ICommand mSetOtherBorderWidthCommand;

        public ICommand SetOtherBorderWidthCommand
        {
            get
            {
                if (mSetOtherBorderWidthCommand == null)
                {
                    mSetOtherBorderWidthCommand = new DelegateCommand(SetOtherBorderWidth);
                }
                return mSetOtherBorderWidthCommand;
            }
        }

        public AnnotationEditorType EditorType { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static AnnotationDefaultProperties AnnotationDefaults
        {
            get
            {
                // Loads on first need, such as a lookup that misses the memory layer or a
                // StoreDefaultProperty call.
                if (_annotationDefaults == null)
                {
                    _annotationDefaults = AnnotationDefaultProperties.LoadFromFile(AnnotationEditorViewModel.DefaultPropertiesFilePath);
                }
                return _annotationDefaults;
            }
        }

        /// <summary>
        /// Overwrites any earlier value for the same editor type and name; the file-backed layer is
        /// left untouched.
        /// </summary>
        internal static void SetDefaultProperty(AnnotationEditorType editorType, string name, object value)
        {
            if (mDefaultProperties == null)
            {
                mDefaultProperties = new Dictionary<AnnotationEditorType, Dictionary<string, object>>();
            }
            Dictionary<string, object> propertyDefaults;
            if (!mDefaultProperties.TryGetValue(editorType, out propertyDefaults))
            {
                propertyDefaults = new Dictionary<string, object>();
                mDefaultProperties[editorType] = propertyDefaults;
            }
            propertyDefaults[name] = value;
        }

        /// <summary>
        /// Writes both layers, so a later GetDefultPropery finds the value in memory and the
        /// file-backed object holds it as well.
        /// </summary>
        internal static void StoreDefaultProperty(AnnotationEditorType editorType, string name, object value)
        {
            SetDefaultProperty(editorType, name, value);
            AnnotationDefaults.StoreDefaultProperty(editorType, name, value);
        }

        public static T GetDefultPropery<T>(AnnotationEditorType editorType, string propertyName, T defaultValue)
        {
            Dictionary<string, object> propertyDefaults;
            object value;
            if (mDefaultProperties != null)
            {
                if (mDefaultProperties.TryGetValue(editorType, out propertyDefaults))
                {
                    if (propertyDefaults.TryGetValue(propertyName, out value))
                    {
                        // Unboxing cast: T must match the stored type exactly. A Color stored by
                        // the Color setter must be read as Color, and a stored double width read
                        // as float would throw.
                        return (T)value;
                    }
                }
            }

            // Reached only when the memory layer has no entry for this editor type and name.
            if (AnnotationDefaults.HasDefaultProperty(editorType, propertyName))
            {
                return AnnotationDefaults.GetDefaultPropery(editorType, propertyName, defaultValue);
            }

            return defaultValue;
        }

        /// <summary>
        /// Empty in the base class; AttachmentEditorViewModel overrides it to reapply its
        /// remembered color.
        /// </summary>
        public virtual void ResetProperties()
        {
        }


        public virtual void StoreDefaultProperties()
        {
            // Saves the editor's current values to both layers.
            StoreDefaultProperty(this.EditorType, AnnotationEditorViewModel.ColorPropertyName, this.Color);
            StoreDefaultProperty(this.EditorType, AnnotationEditorViewModel.BorderWidthPropertyName, this.BorderWidth);
        }

        private static string DefaultPropertiesFilePath
        {
            get
            {
                return Path.Combine(MiraLor.ApplicationEx.ConfigurationUserDataPath, DefaultPropertiesFileName);
            }
        }

        /// <summary>
        /// ILineThicknessImplementer member that reads and writes through BorderWidth, so a change
        /// made in the dialog also records the default and raises the BorderWidth notification.
        /// </summary>
        public double LineThickness
        {
            get
            {
                return this.BorderWidth;
            }
            set
            {
                this.BorderWidth = value;
            }
        }
    }
}
