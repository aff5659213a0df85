using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TextEditing;

namespace PowerPoint
{
    /// <summary>
    /// 074's shape editor laid over the current slide (SlideRulerWrapper puts it on Slide, at Slide's size), as 016's
    /// ExcelShapeEditor is over the sheet: it shows the selection's frame, resizers, rotator and adjustment handles (and
    /// the picture's crop while the selection is cropped), and a drag on them resizes, rotates, adjusts or crops the
    /// selection through the presentation's shape editor view model (PowerPointViewModel.TextEditor) on the engine's
    /// shapes editor, in one engine change. It has no background: elsewhere the slide takes the mouse (selecting, moving,
    /// typing). Whenever the slide changes, its selections follow the engine's. While a shape's text is edited, its text
    /// cursor (TextEditor's) stands at the view model's cursor over the selected text's highlight and takes the keyboard:
    /// the typing goes through it into TextEditor, and the editing keys go to TextEditor before its text box could take them.
    /// </summary>
    public class SlideShapeEditor : ShapeEditor
    {
        public SlideShapeEditor()
        {
            DataContextChanged += OnDataContextChanged;
            SizeChanged += (s, e) => Draw();

            // Cut, Copy and Paste: the edited text's selection while text is edited, else the selected shapes (as 016's
            // ExcelShapeEditor binds them); SlideRulerWrapper hands the same bindings to the slide, which has the keyboard
            // while shapes are selected.
            AddEditTextCommandBinding(ApplicationCommands.Cut, (s, e) => ViewModel.CutSelection(), (s, e) => e.CanExecute = ViewModel?.CanCutSelection == true);
            AddTextCommandBinding(ApplicationCommands.Copy, (s, e) => ViewModel.CopySelection(), (s, e) => e.CanExecute = ViewModel?.CanCopySelection == true);
            AddEditTextCommandBinding(ApplicationCommands.Paste, (s, e) => ViewModel.PasteSelection(), (s, e) => e.CanExecute = ViewModel?.CanPasteSelection == true);
        }

        /// <summary>The bindings of Cut, Copy and Paste, which the slide takes too.</summary>
        public IEnumerable<CommandBinding> ClipboardBindings => CommandBindings.OfType<CommandBinding>()
            .Where(binding => binding.Command == ApplicationCommands.Cut || binding.Command == ApplicationCommands.Copy || binding.Command == ApplicationCommands.Paste);

        private PowerPointViewModel ViewModel => DataContext as PowerPointViewModel;

        private Size SlideSize => ViewModel?.Loaded == true ? ViewModel.SlideSize : Size.Empty;

        /// <summary>The slide fills the editor, as Slide draws it: a point's model coordinates are its share of the slide's size.</summary>
        public override GeneralTransform UIToModel
        {
            get
            {
                Size slideSize = SlideSize;
                return slideSize.IsEmpty || ActualWidth <= 0 || ActualHeight <= 0
                    ? Transform.Identity
                    : new ScaleTransform(slideSize.Width / ActualWidth, slideSize.Height / ActualHeight);
            }
        }

        /// <summary>The editor's pixels a model unit takes (a group's frame keeps its margin on the screen).</summary>
        public override double Zoom => SlideSize.IsEmpty || SlideSize.Width <= 0 ? 1.0 : ActualWidth / SlideSize.Width;

        protected override void Draw()
        {
            if (EditorViewModel == null || ViewModel?.Loaded != true)
                return;

            // The crop picture is drawn at the editor's size (its image takes the bitmap's size), as ExcelShapeEditor draws.
            DrawSelections();
            if (EditorViewModel.IsCrop)
                DrawCrop(RenderSize, new Rect(SlideSize));
        }

        /// <summary>The text cursor takes the keyboard whenever the edited text's selection changes (the editing starts, a click in the text).</summary>
        protected override void EditorViewModelChanged()
        {
            // The base class replaces the view model it follows, so the old one is read first.
            var old = attachedViewModel as ShapeEditorViewModel;
            base.EditorViewModelChanged();
            if (old != null)
                old.TextSelectionChanged -= ViewModel_TextSelectionChanged;
            if (EditorViewModel != null)
                EditorViewModel.TextSelectionChanged += ViewModel_TextSelectionChanged;
        }

        private void ViewModel_TextSelectionChanged(object sender, EventArgs e)
        {
            if (EditorViewModel?.IsEditingText == true)
                TextCursor.Focus();
        }

        /// <summary>
        /// While text is edited: the arrows (with Ctrl by word, or up and down by paragraph), Home and End (with Ctrl the
        /// text's start and end) move the cursor, and with Shift extend the selection; Backspace and Delete (with Ctrl a
        /// word), Enter (with Shift a line break) and Tab (with Shift less indent) edit where the document can be edited;
        /// Ctrl+A selects all the text; Ctrl+Z and Ctrl+Y end the editing and undo or redo in the presentation (as the window's keys do, which
        /// the text box would otherwise take for its own copy of the text); Ctrl+X, Ctrl+C and Ctrl+V cut, copy and paste through this
        /// editor's bindings (not the text box's); Escape ends the editing and gives the keyboard back to the slide.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            ShapeEditorViewModel editor = EditorViewModel;
            if (e.Handled || editor?.IsEditingText != true || (Keyboard.Modifiers & ModifierKeys.Alt) != 0)
                return;

            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0, ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            bool canEdit = editor.CanEditDocumentF();
            Action action = e.Key switch
            {
                Key.Left when ctrl => shift ? editor.SelectLeftByWord : editor.MoveLeftByWord,
                Key.Left => shift ? editor.SelectLeftByCharacter : () => editor.MoveLeftByCharacter(),
                Key.Right when ctrl => shift ? editor.SelectRightByWord : editor.MoveRightByWord,
                Key.Right => shift ? editor.SelectRightByCharacter : () => editor.MoveRightByCharacter(),
                Key.Up when ctrl => shift ? editor.SelectUpByParagraph : editor.MoveUpByParagraph,
                Key.Up => shift ? editor.SelectUpByLine : () => editor.MoveUpByLine(),
                Key.Down when ctrl => shift ? editor.SelectDownByParagraph : editor.MoveDownByParagraph,
                Key.Down => shift ? editor.SelectDownByLine : () => editor.MoveDownByLine(),
                Key.Home when ctrl => shift ? editor.SelectToDocumentStart : editor.MoveToTextStart,
                Key.Home => shift ? editor.SelectToLineStart : editor.MoveToLineStart,
                Key.End when ctrl => shift ? editor.SelectToDocumentEnd : editor.MoveToTextEnd,
                Key.End => shift ? editor.SelectToLineEnd : editor.MoveToLineEnd,
                Key.A when ctrl => editor.SelectAll,
                Key.Z when ctrl => () => ExecuteIfEnabled(ViewModel?.UndoCommand),
                Key.Y when ctrl => () => ExecuteIfEnabled(ViewModel?.RedoCommand),
                Key.X when ctrl => () => ExecuteOnEditor(ApplicationCommands.Cut),
                Key.C when ctrl => () => ExecuteOnEditor(ApplicationCommands.Copy),
                Key.V when ctrl => () => ExecuteOnEditor(ApplicationCommands.Paste),
                Key.Back when canEdit => ctrl ? editor.DeletePreviousWord : editor.Backspace,
                Key.Delete when canEdit => ctrl ? editor.DeleteNextWord : editor.Delete,
                Key.Enter when canEdit => shift ? editor.EnterLineBreak : editor.EnterParagraphBreak,
                Key.Tab when canEdit => shift ? editor.TabBackward : editor.Tab,
                Key.Escape => () =>
                {
                    ViewModel?.StopAllEditing();
                    (Parent as Panel)?.Children.OfType<Slide>().FirstOrDefault()?.Focus();
                },
                _ => null
            };
            if (action == null)
                return;

            action();
            // The text cursor's text box loads the text again around the new selection.
            editor.RequestTextChanged();
            e.Handled = true;
        }

        /// <summary>Ends the text editing (its engine change is committed first) and runs the window's undo or redo.</summary>
        private void ExecuteIfEnabled(ICommand command)
        {
            ViewModel?.StopAllEditing();
            if (command?.CanExecute(null) == true)
                command.Execute(null);
        }

        /// <summary>Runs the clipboard command on this editor, whose binding takes it.</summary>
        private void ExecuteOnEditor(RoutedCommand command)
        {
            if (command.CanExecute(null, this))
                command.Execute(null, this);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is PowerPointViewModel oldViewModel)
            {
                oldViewModel.SlideChanged -= ViewModel_SlideChanged;
                oldViewModel.SlideIndexChanged -= ViewModel_SlideChanged;
            }
            if (e.NewValue is PowerPointViewModel newViewModel)
            {
                newViewModel.SlideChanged += ViewModel_SlideChanged;
                newViewModel.SlideIndexChanged += ViewModel_SlideChanged;
            }
            EditorViewModel = ViewModel?.TextEditor;
        }

        /// <summary>
        /// The selection (made on the slide, by undo, on another slide) is the engine's: the handles follow it. While a
        /// change is open (a handle or the selection being dragged) the selection stays, and only its handles move.
        /// </summary>
        private void ViewModel_SlideChanged(object sender, EventArgs e)
        {
            if (EditorViewModel == null || ViewModel?.Loaded != true)
                return;

            if (!EditorViewModel.IsPerformingChanges)
                EditorViewModel.RefreshShapeSelection();
            Draw();
        }
    }
}
