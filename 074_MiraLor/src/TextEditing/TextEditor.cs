using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Input;

namespace TextEditing
{
    /// <summary>
    /// The shapes' text-editing surface: a canvas laid over the document view that maps the pointer between UI and
    /// model coordinates (UIToModel, given by each document's editor), keeps the text cursor (104's IMECursor, fed by
    /// the editor view model, whose text selection it shares) where the view model's cursor is and highlights the
    /// selected text, binds the text commands, and shows the context menu that the editor names for the keyboard's menu key.
    /// </summary>
    public abstract class TextEditor : Canvas
    {
        public static readonly DependencyProperty EditorViewModelProperty =
            DependencyProperty.Register(nameof(EditorViewModel), typeof(TextEditorViewModel), typeof(TextEditor),
                new PropertyMetadata(null, (d, e) => ((TextEditor)d).EditorViewModelChanged()));

        public TextEditorViewModel EditorViewModel
        {
            get { return (TextEditorViewModel)GetValue(EditorViewModelProperty); }
            set { SetValue(EditorViewModelProperty, value); }
        }

        /// <summary>
        /// The shortcuts of the paragraphs' direction, as Windows' text boxes take them: Ctrl with the left Shift for
        /// left to right, with the right Shift for right to left.
        /// </summary>
        public static readonly KeyGesture LTRGesture = new KeyGesture(Key.LeftShift, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Left Shift");

        public static readonly KeyGesture RTLGesture = new KeyGesture(Key.RightShift, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Right Shift");

        /// <summary>The text cursor, which takes the keyboard (and the IME's input) while text is edited.</summary>
        protected readonly IMECursor TextCursor = new IMECursor { Visibility = Visibility.Collapsed, IsHitTestVisible = false };

        private static readonly Brush SelectionBrush = CreateSelectionBrush();

        /// <summary>The highlight over the selected text while text is edited (the view model's SelectionPath).</summary>
        private readonly System.Windows.Shapes.Path SelectionHighlight = new System.Windows.Shapes.Path { Fill = SelectionBrush, IsHitTestVisible = false };

        protected TextEditor()
        {
            Focusable = true;
            // The cursor paints its caret with its image of what lies under it in this editor (its container).
            IMECursor.SetIsCursorContainer(this, true);
            Children.Add(TextCursor);
            Children.Add(SelectionHighlight);
            SizeChanged += (s, e) => UpdateTextCursor();
        }

        private static Brush CreateSelectionBrush()
        {
            var brush = new SolidColorBrush(Color.FromArgb(0x60, SystemColors.HighlightColor.R, SystemColors.HighlightColor.G, SystemColors.HighlightColor.B));
            brush.Freeze();
            return brush;
        }

        /// <summary>The transform from this editor's coordinates to the model's.</summary>
        public abstract GeneralTransform UIToModel { get; }

        public GeneralTransform ModelToUI => UIToModel.Inverse ?? Transform.Identity;

        /// <summary>The point of a touch in progress, which stands for the mouse while it is set.</summary>
        protected Point? TouchUIPoint { get; set; }

        protected Point UIPoint => TouchUIPoint ?? Mouse.GetPosition(this);

        protected Point ModelPoint => UIToModel.Transform(UIPoint);

        /// <summary>The editor's top-left corner, where a context menu opened from the keyboard goes.</summary>
        public Point TopLeft => new Point();

        protected virtual bool CanExecuteTextCommand => EditorViewModel != null;

        protected virtual Point KeyboardContextMenuPosition => TopLeft;

        /// <summary>The names of the context menu and its toolbar (application resources) for what is selected.</summary>
        protected virtual (string, string) ContextHit() => (null, null);

        protected virtual void WillDisplayContextMenu()
        {
        }

        /// <summary>The view model whose events the editor follows, so that they are let go when another one is set.</summary>
        protected TextEditorViewModel attachedViewModel;

        protected virtual void EditorViewModelChanged()
        {
            if (attachedViewModel != null)
            {
                attachedViewModel.TextSelectionChanged -= EditorViewModel_Changed;
                attachedViewModel.TextUnselected -= EditorViewModel_Changed;
                attachedViewModel.ShapeChanged -= EditorViewModel_Changed;
            }
            attachedViewModel = EditorViewModel;
            TextCursor.TextEditor = EditorViewModel;
            if (EditorViewModel != null)
            {
                // The cursor's selection is the view model's both ways (the IME moves it too); it holds while a drag selects.
                TextCursor.SetBinding(IMECursor.SelectionProperty,
                    new Binding(nameof(TextEditorViewModel.IMETextSelection)) { Source = EditorViewModel, Mode = BindingMode.TwoWay });
                TextCursor.SetBinding(IMECursor.DisableSelectionChangesProperty,
                    new Binding(nameof(TextEditorViewModel.DisableSelectionChanges)) { Source = EditorViewModel });
                EditorViewModel.TextSelectionChanged += EditorViewModel_Changed;
                EditorViewModel.TextUnselected += EditorViewModel_Changed;
                EditorViewModel.ShapeChanged += EditorViewModel_Changed;
            }
            UpdateTextCursor();
        }

        private void EditorViewModel_Changed(object sender, EventArgs e) => UpdateTextCursor();

        /// <summary>A text command (copy): it runs only where CanExecuteTextCommand allows.</summary>
        protected void AddTextCommandBinding(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBindings.Add(new CommandBinding(command, executed, TextCanExecute(canExecute)));
        }

        /// <summary>A text command that changes the document (cut, paste): it passes the edit gate too.</summary>
        protected void AddEditTextCommandBinding(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBindings.Add(new EditCommandBinding(command, executed, TextCanExecute(canExecute)));
        }

        private CanExecuteRoutedEventHandler TextCanExecute(CanExecuteRoutedEventHandler canExecute)
        {
            return (s, e) =>
            {
                if (CanExecuteTextCommand)
                {
                    canExecute(s, e);
                }
                else
                {
                    e.CanExecute = false;
                }
            };
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && (e.Key == Key.Apps || (e.SystemKey == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift)))
            {
                e.Handled = ShowContextMenu(KeyboardContextMenuPosition);
            }
        }

        private bool ShowContextMenu(Point position)
        {
            WillDisplayContextMenu();
            var (menuName, toolbarName) = ContextHit();
            if (string.IsNullOrEmpty(menuName) || !(Application.Current?.Resources[menuName] is TwoPartContextMenu menu))
            {
                return false;
            }

            menu.AdditionalPart = string.IsNullOrEmpty(toolbarName) ? null : Application.Current.Resources[toolbarName] as FrameworkElement;
            ContextPopupService.SetContextMenu(this, menu);
            return ContextPopupService.ShowPopup(this, new ContextPopupEventArgs(position.X, position.Y));
        }

        /// <summary>
        /// Puts the text cursor on the view model's cursor line and the highlight on the selected text while text is
        /// edited (the cursor takes no typing where the document can't be edited), and hides both otherwise.
        /// </summary>
        private void UpdateTextCursor()
        {
            if (EditorViewModel == null || !EditorViewModel.IsEditingText)
            {
                TextCursor.Visibility = Visibility.Collapsed;
                SelectionHighlight.Data = null;
                return;
            }

            Geometry selection = EditorViewModel.HasMultiCharTextSelection ? EditorViewModel.SelectionPath : null;
            if (selection != null)
                selection.Transform = ModelToUI as Transform;
            SelectionHighlight.Data = selection;
            TextCursor.IsReadonly = !EditorViewModel.CanEditDocumentF();

            var (start, end) = EditorViewModel.TextCursor;
            Point top = ModelToUI.Transform(start);
            Point bottom = ModelToUI.Transform(end);
            SetLeft(TextCursor, Math.Min(top.X, bottom.X));
            SetTop(TextCursor, Math.Min(top.Y, bottom.Y));
            TextCursor.Height = Math.Max(1, Math.Abs(bottom.Y - top.Y));
            TextCursor.Visibility = Visibility.Visible;
        }
    }
}
