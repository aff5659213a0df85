using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerPoint
{
    /// <summary>
    /// The presentation's editing area: the slides' thumbnails (their selection is the view model's Idxs; Delete
    /// deletes them, Ctrl+Up and Ctrl+Down move them), the current slide (SlideRulerWrapper) and its notes.
    /// </summary>
    public partial class PPTViewer : UserControl
    {
        private bool selecting;

        public PPTViewer()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private PowerPointViewModel ViewModel => DataContext as PowerPointViewModel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is PowerPointViewModel oldViewModel)
                oldViewModel.SlideIndexChanged -= ViewModel_SlideIndexChanged;
            if (e.NewValue is PowerPointViewModel newViewModel)
                newViewModel.SlideIndexChanged += ViewModel_SlideIndexChanged;
        }

        /// <summary>The thumbnails show the view model's selection (after the slides changed too).</summary>
        private void ViewModel_SlideIndexChanged(object sender, EventArgs e)
        {
            selecting = true;
            Thumbnails.SelectedItems.Clear();
            foreach (SlideInfoWin slide in Thumbnails.Items.OfType<SlideInfoWin>().Where(slide => ViewModel.Idxs.Contains(slide.ItemID)))
                Thumbnails.SelectedItems.Add(slide);
            if (ViewModel.Idx < Thumbnails.Items.Count)
                Thumbnails.ScrollIntoView(Thumbnails.Items[ViewModel.Idx]);
            selecting = false;
        }

        private void Thumbnails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected = Thumbnails.SelectedItems.OfType<SlideInfoWin>().Select(slide => slide.ItemID).ToList();
            if (selecting || ViewModel == null || selected.Count == 0)
                return;

            selecting = true;
            if (selected.Count == 1)
                ViewModel.Idx = selected[0];
            else
                ViewModel.Idxs = selected;
            selecting = false;
        }

        private void Thumbnails_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ICommand command = e.Key == Key.Delete ? ViewModel?.DeleteSlideCommand
                : e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Control ? ViewModel?.MoveSlideUpCommand
                : e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Control ? ViewModel?.MoveSlideDownCommand
                : null;
            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
                e.Handled = true;
            }
        }
    }
}
