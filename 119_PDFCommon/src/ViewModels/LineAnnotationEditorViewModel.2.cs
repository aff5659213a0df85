/*
 * Editor view model for line annotations. It exposes the two line endings of the wrapped
 * LineAnnotationView, and each can be changed through its property or through a command that takes
 * the ending as its parameter. It adds both endings to the shape editor's default handling:
 * ResetProperties loads the stored defaults and StoreDefaultProperties saves the current endings
 * under this editor type.
 */
namespace PDFCommon.ViewModels
{
    using EditorLineAnnotation = PDF.Controls.Annotations.LineAnnotationView;

    using MiraLor;

    using PDF;
    using PDF.Controls.Annotations;

    using System.Windows.Input;

    public class LineAnnotationEditorViewModel : ShapeAnnotationEditorViewModel
    {
        private ICommand mLineEnding1Command;
        private ICommand mLineEnding2Command;

        public ICommand LineEnding1Command
        {
            get
            {
                return mLineEnding1Command;
            }
        }

        public ICommand LineEnding2Command
        {
            get
            {
                return mLineEnding2Command;
            }
        }

        public LineAnnotationEditorViewModel(EditorLineAnnotation editor) : base(AnnotationEditorType.Line, editor)
        {
            // The command parameter is cast straight to LineEnding, so the view must pass a
            // LineEnding value, and anything else fails on the cast.
            mLineEnding1Command = new DelegateCommand(param =>
            {
                LineEnding1 = (LineEnding)param;
            });
            mLineEnding2Command = new DelegateCommand(param =>
            {
                LineEnding2 = (LineEnding)param;
            });
        }

        /// <summary>
        /// Editor is cast on each access, and the constructor passes a LineAnnotationView to the
        /// base, so the cast holds for instances built here.
        /// </summary>
        private EditorLineAnnotation LineEditor
        {
            get
            {
                return (EditorLineAnnotation)this.Editor;
            }
        }

        public LineEnding LineEnding1
        {
            get
            {
                return LineEditor.LineEnding1;
            }
            set
            {
                // The value lives on the editor view, not in this class, so the getter always
                // reflects the editor's current ending.
                LineEditor.LineEnding1 = value;
                this.OnPropertyChanged(LineEnding1PropertyName);
            }
        }

        public LineEnding LineEnding2
        {
            get
            {
                return LineEditor.LineEnding2;
            }
            set
            {
                LineEditor.LineEnding2 = value;
                this.OnPropertyChanged(LineEnding2PropertyName);
            }
        }

        /// <summary>
        /// These strings name the property change and also key the stored defaults, so both uses
        /// depend on the same text.
        /// </summary>
        public static readonly string LineEnding1PropertyName = "LineEnding1";

        public static readonly string LineEnding2PropertyName = "LineEnding2";

        /// <summary>
        /// Colour is set first because the interior colour default is read with the new pen colour
        /// as its fallback argument. Each ending passes its current value the same way, and the
        /// base reset runs last.
        /// </summary>
        public override void ResetProperties()
        {
            this.Color = this.GetDefaultColor(AnnotationEditorViewModel.DefaultPenColor);
            this.InteriorColor = AnnotationEditorViewModel.GetDefultPropery(EditorType, ShapeAnnotationEditorViewModel.InteriorColorPropertyName, this.Color);
            this.LineEnding1 = AnnotationEditorViewModel.GetDefultPropery(EditorType, LineAnnotationEditorViewModel.LineEnding1PropertyName, LineEnding1);
            this.LineEnding2 = AnnotationEditorViewModel.GetDefultPropery(EditorType, LineAnnotationEditorViewModel.LineEnding2PropertyName, LineEnding2);
            base.ResetProperties();
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            AnnotationEditorViewModel.StoreDefaultProperty(EditorType, LineEnding1PropertyName, LineEnding1);
            AnnotationEditorViewModel.StoreDefaultProperty(EditorType, LineEnding2PropertyName, LineEnding2);
        }
    }
}
