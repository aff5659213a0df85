/*
 * Editor view model for line annotations: it adds the two line-ending styles to the shape editor
 * and forwards them straight to the LineAnnotationView. The two commands let the view pick an
 * ending by passing a LineEnding value as the command parameter, and reset and store round-trip
 * both endings through the per-type default store.
 */
using System.Windows.Input;
using PDF;
using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    public class LineAnnotationEditorViewModel : ShapeAnnotationEditorViewModel
    {
        /// <summary>
        /// Used both for change notifications and as the keys under which the endings are stored as
        /// defaults for this editor type.
        /// </summary>
        public static readonly string LineEnding1PropertyName = nameof(LineEnding1);
        public static readonly string LineEnding2PropertyName = nameof(LineEnding2);

        private ICommand mLineEnding1Command;
        private ICommand mLineEnding2Command;

        /// <summary>
        /// Cast of the base Editor; the constructor hands the base a LineAnnotationView.
        /// </summary>
        private LineAnnotationView LineEditor => (LineAnnotationView)Editor;

        public ICommand LineEnding1Command => mLineEnding1Command;

        public ICommand LineEnding2Command => mLineEnding2Command;

        public LineEnding LineEnding1
        {
            get => LineEditor.LineEnding1;
            set
            {
                LineEditor.LineEnding1 = value;
                OnPropertyChanged(LineEnding1PropertyName);
            }
        }

        public LineEnding LineEnding2
        {
            get => LineEditor.LineEnding2;
            set
            {
                LineEditor.LineEnding2 = value;
                OnPropertyChanged(LineEnding2PropertyName);
            }
        }

        public LineAnnotationEditorViewModel(LineAnnotationView editor) :
            base(AnnotationEditorType.Line, editor)
        {
            mLineEnding1Command = new MiraLor.DelegateCommand((param) => LineEnding1 = (LineEnding) param);
            mLineEnding2Command = new MiraLor.DelegateCommand((param) => LineEnding2 = (LineEnding) param);
        }

        public override void ResetProperties()
        {
            Color = GetDefaultColor(DefaultPenColor);
            // The interior colour defaults to the outline colour just set, and each ending falls
            // back to its current value when no default was stored.
            InteriorColor = GetDefultPropery(EditorType, InteriorColorPropertyName, Color);
            LineEnding1 = GetDefultPropery(EditorType, LineEnding1PropertyName, LineEnding1);
            LineEnding2 = GetDefultPropery(EditorType, LineEnding2PropertyName, LineEnding2);

            base.ResetProperties();
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            StoreDefaultProperty(EditorType, LineEnding1PropertyName, LineEnding1);
            StoreDefaultProperty(EditorType, LineEnding2PropertyName, LineEnding2);
        }
    }
}
