using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MiraLor.Input;

namespace WordApp.BaseWordView
{
    /// <summary>
    /// The view that shows a word document's text and holds its text cursor: the editor of its data
    /// context (a WordBasePresenterViewModel) draws into it, at its size, whenever the editor changes.
    /// As 074's shared text editor's view does, it hands the user's input to the presenter: the text
    /// cursor (104's IMECursor, on the presenter as its ITextEditor) takes typed and composed text, a
    /// press places the cursor (a double or triple click selects the word or paragraph, Shift extends)
    /// and a drag selects; the arrows, Home, End, Backspace, Delete, Enter and Tab edit at the cursor,
    /// and the document's keys (WordInputBindings: the clipboard, find, undo and redo, …) go to the
    /// window's commands before the cursor's text box could take them as its own.
    /// </summary>
    public class WordBaseView : UserControl
    {
        private readonly TextDirectionSwitcher textDirectionSwitcher = new TextDirectionSwitcher();
        private readonly Image image = new Image { Stretch = Stretch.None, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
        private readonly IMECursor textCursor = new IMECursor { IsHitTestVisible = false };
        private readonly Canvas cursorLayer = new Canvas { ClipToBounds = true };

        public WordBaseView()
        {
            Focusable = true;
            // The cursor paints its caret with its image of what lies under it in this view (its container).
            IMECursor.SetIsCursorContainer(this, true);
            cursorLayer.Children.Add(textCursor);
            var content = new Grid();
            content.Children.Add(image);
            content.Children.Add(cursorLayer);
            Content = content;
            DataContextChanged += OnDataContextChanged;
            SizeChanged += (sender, e) => Redraw();
        }

        private WordBasePresenterViewModel Presenter => DataContext as WordBasePresenterViewModel;

        /// <summary>Gives the view's text cursor the keyboard focus.</summary>
        public void FocusCursor()
        {
            textCursor.Focus();
        }

        /// <summary>
        /// The keys go to the text direction switcher (Ctrl with a Shift switches the paragraph's direction), then to
        /// the document's keys, then to the editing keys.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            textDirectionSwitcher.OnKeyDown(key);
            if (e.Handled || Presenter?.Editor == null)
                return;

            e.Handled = ExecuteDocumentKey(e) || EditAtKey(key, Keyboard.Modifiers);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            textDirectionSwitcher.WordDocumentViewModel = Presenter?.DocumentViewModel;
            textDirectionSwitcher.OnKeyUp(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers, Keyboard.IsKeyDown);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            WordBasePresenterViewModel presenter = Presenter;
            if (presenter?.Editor == null)
                return;

            Point point = e.GetPosition(image);
            presenter.InputLanguageCode = WordWindow.CurrentInputLanguageCode;
            presenter.PositionCursor(point.X, point.Y, e.ClickCount, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            CaptureMouse();
            FocusCursor();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                Point point = e.GetPosition(image);
                Presenter?.ExtendSelection(point.X, point.Y);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }

        /// <summary>A key of the application's WordInputBindings runs its command from this view (up to the window's bindings).</summary>
        private bool ExecuteDocumentKey(KeyEventArgs e)
        {
            if (!(Application.Current?.Resources["WordInputBindings"] is InputBindingCollection bindings))
                return false;

            foreach (InputBinding binding in bindings)
            {
                if (binding.Gesture != null && binding.Gesture.Matches(this, e))
                {
                    if (binding.Command is RoutedCommand routed)
                    {
                        if (routed.CanExecute(binding.CommandParameter, this))
                            routed.Execute(binding.CommandParameter, this);
                    }
                    else if (binding.Command?.CanExecute(binding.CommandParameter) == true)
                    {
                        binding.Command.Execute(binding.CommandParameter);
                    }
                    return true;
                }
            }
            return false;
        }

        private bool EditAtKey(Key key, ModifierKeys modifiers)
        {
            WordBasePresenterViewModel presenter = Presenter;
            bool shift = (modifiers & ModifierKeys.Shift) != 0;
            if ((modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != 0)
                return false;

            presenter.InputLanguageCode = WordWindow.CurrentInputLanguageCode;
            switch (key)
            {
                case Key.Left: presenter.MoveCursor(CursorMove.Left, shift); return true;
                case Key.Right: presenter.MoveCursor(CursorMove.Right, shift); return true;
                case Key.Up: presenter.MoveCursor(CursorMove.Up, shift); return true;
                case Key.Down: presenter.MoveCursor(CursorMove.Down, shift); return true;
                case Key.Home: presenter.MoveCursor(CursorMove.LineStart, shift); return true;
                case Key.End: presenter.MoveCursor(CursorMove.LineEnd, shift); return true;
                case Key.Back: presenter.Backspace(); return true;
                case Key.Delete: presenter.Delete(); return true;
                case Key.Enter:
                    if (shift)
                        presenter.EnterLineBreak();
                    else
                        presenter.EnterParagraphBreak();
                    return true;
                case Key.Tab when !shift: presenter.Tab(); return true;
                default: return false;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is WordBasePresenterViewModel oldPresenter)
            {
                oldPresenter.ViewChanged -= Presenter_ViewChanged;
                oldPresenter.ActiveView = null;
            }

            if (e.NewValue is WordBasePresenterViewModel presenter)
            {
                presenter.ViewChanged += Presenter_ViewChanged;
                presenter.ActiveView = this;
            }

            textCursor.TextEditor = e.NewValue as WordBasePresenterViewModel;
            Redraw();
        }

        private void Presenter_ViewChanged(object sender, EventArgs e) => Dispatcher.BeginInvoke(new Action(Redraw));

        /// <summary>Draws the editor's view, and puts the text cursor on the editor's selection.</summary>
        private void Redraw()
        {
            int width = (int)ActualWidth;
            int height = (int)ActualHeight;
            WordBasePresenterViewModel presenter = Presenter;
            quarefen.wordbe.EditorView editor = presenter?.Editor;
            if (editor == null || width <= 0 || height <= 0)
            {
                image.Source = null;
                textCursor.Visibility = Visibility.Collapsed;
                return;
            }

            editor.setViewSize(width, height);
            var bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            bitmap.Lock();
            editor.draw(bitmap.BackBuffer, width, height, bitmap.BackBufferStride);
            bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            bitmap.Unlock();
            image.Source = bitmap;

            (double left, double top, double cursorHeight) = presenter.TextCursorRect;
            Canvas.SetLeft(textCursor, left);
            Canvas.SetTop(textCursor, top);
            textCursor.Height = Math.Max(1, cursorHeight);
            textCursor.Selection = presenter.IMETextSelection;
            textCursor.IsReadonly = !presenter.CanEditText;
            textCursor.Visibility = Visibility.Visible;
        }
    }
}
