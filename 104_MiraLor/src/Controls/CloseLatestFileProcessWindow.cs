using System.Windows;
using MiraLor.ViewModels;

namespace MiraLor.Controls
{
    /// <summary>
    /// Tells the user that another window has a newer version of the file open, and closes itself
    /// once that window's process has ended. Closing it earlier gives up the wait.
    /// </summary>
    public class CloseLatestFileProcessWindow : Window
    {
        private readonly MessageBoxControl messageBox = new MessageBoxControl { IconKey = "information", Margin = new Thickness(16) };

        public CloseLatestFileProcessWindow()
        {
            Content = messageBox;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not CloseLatestFileProcessViewModel viewModel)
                return;

            Title = viewModel.Title;
            messageBox.Text = viewModel.Message;
            viewModel.ProcessExited += (s, args) => Close();
            if (viewModel.IsProcessExited)
                Loaded += (s, args) => Close();
        }
    }
}
