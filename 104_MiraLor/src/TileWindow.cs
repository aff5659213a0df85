using System;
using System.Windows;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// A dialog window that draws its own title bar: the close button of its template runs
    /// SystemCommands.CloseWindowCommand, which raises CloseClicked and then closes the window.
    /// </summary>
    public class TileWindow : Window
    {
        public static readonly DependencyProperty IsTitleBarVisibleProperty = DependencyProperty.Register(
            nameof(IsTitleBarVisible), typeof(bool), typeof(TileWindow), new PropertyMetadata(true));

        public TileWindow()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
        }

        public event EventHandler CloseClicked;

        public bool IsTitleBarVisible
        {
            get => (bool)GetValue(IsTitleBarVisibleProperty);
            set => SetValue(IsTitleBarVisibleProperty, value);
        }

        private void OnCloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            OnCloseClicked();
        }

        /// <summary>
        /// The close button's action; a dialog whose view model decides how it closes overrides it.
        /// </summary>
        protected virtual void OnCloseClicked()
        {
            CloseClicked?.Invoke(this, EventArgs.Empty);
            Close();
        }
    }
}
