/*
 * Binds line annotation settings to a LineAnnotationView: the two line-ending styles are set
 * through commands, which forward each value to the view and raise a notification. ResetProperties
 * loads a red default color, an interior color that falls back to that color, and both endings,
 * and only then runs the base reset. StoreDefaultProperties saves the endings after the base
 * settings.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using PDF;
using PDF.Controls.Annotations;

namespace PDFApp.ViewModels
{
    internal class LineAnnotationEditorViewModel : ShapeAnnotationEditorViewModel
    {
        public static readonly string LineEnding1PropertyName = "LineEnding1";
        public static readonly string LineEnding2PropertyName = "LineEnding2";

        private ICommand mLineEnding1Command;
        /// <summary>
        /// Both ending commands are created in the constructor, so these getters never return null.
        /// </summary>
        public ICommand LineEnding1Command
        {
            get { return mLineEnding1Command; }
        }

        private ICommand mLineEnding2Command;
        public ICommand LineEnding2Command
        {
            get { return mLineEnding2Command; }
        }

        public LineAnnotationEditorViewModel(LineAnnotationView editor)
            : base(AnnotationEditorType.Line, editor)
        {
            mLineEnding1Command = new DelegateCommand(param =>
            {
                // The parameter must be a boxed LineEnding, or the cast fails.
                LineEnding1 = (LineEnding)param;
            });

            mLineEnding2Command = new DelegateCommand(param =>
            {
                LineEnding2 = (LineEnding)param;
            });
        }

        private LineAnnotationView LineEditor
        {
            get
            {
                return Editor as LineAnnotationView;
            }
        }

        private LineEnding LineEnding1
        {
            get
            {
                return LineEditor.LineEnding1;
            }
            set
            {
                LineEditor.LineEnding1 = value;
                OnPropertyChanged(LineEnding1PropertyName);
            }
        }

        private LineEnding LineEnding2
        {
            get
            {
                return LineEditor.LineEnding2;
            }
            set
            {
                LineEditor.LineEnding2 = value;
                OnPropertyChanged(LineEnding2PropertyName);
            }
        }

        public override void ResetProperties()
        {
            Color = GetDefaultColor(Colors.Red);
            // The interior color falls back to the Color just set, so with no stored default the
            // fill matches the line color.
            InteriorColor = GetDefultPropery(EditorType, InteriorColorPropertyName, Color);
            // The fallback is the view's current ending, so without a stored default the ending
            // stays as it is.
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
