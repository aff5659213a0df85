using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WordApp.BaseWordView
{
    /// <summary>
    /// The view that shows a word document's text and holds its text cursor: the editor of its data
    /// context (a WordBasePresenterViewModel) draws into it, at its size, whenever the editor changes.
    /// </summary>
    public class WordBaseView : UserControl
    {
        private readonly TextDirectionSwitcher textDirectionSwitcher = new TextDirectionSwitcher();
        private readonly Image image = new Image { Stretch = Stretch.None, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };

        public WordBaseView()
        {
            Focusable = true;
            Content = image;
            DataContextChanged += OnDataContextChanged;
            SizeChanged += (sender, e) => Redraw();
        }

        private WordBasePresenterViewModel Presenter => DataContext as WordBasePresenterViewModel;

        /// <summary>Gives the view, and so its text cursor, the keyboard focus.</summary>
        public void FocusCursor()
        {
            Keyboard.Focus(this);
        }

        /// <summary>The keys go to the text direction switcher (Ctrl with a Shift switches the paragraph's direction).</summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            textDirectionSwitcher.OnKeyDown(e.Key == Key.System ? e.SystemKey : e.Key);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);
            textDirectionSwitcher.WordDocumentViewModel = Presenter?.DocumentViewModel;
            textDirectionSwitcher.OnKeyUp(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers, Keyboard.IsKeyDown);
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

            Redraw();
        }

        private void Presenter_ViewChanged(object sender, EventArgs e) => Dispatcher.BeginInvoke(new Action(Redraw));

        private void Redraw()
        {
            int width = (int)ActualWidth;
            int height = (int)ActualHeight;
            quarefen.wordbe.EditorView editor = Presenter?.Editor;
            if (editor == null || width <= 0 || height <= 0)
            {
                image.Source = null;
                return;
            }

            editor.setViewSize(width, height);
            var bitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
            bitmap.Lock();
            editor.draw(bitmap.BackBuffer, width, height, bitmap.BackBufferStride);
            bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            bitmap.Unlock();
            image.Source = bitmap;
        }
    }
}
