using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MiraLor.Cloud;
using QuareFen.Wpf.Dialogs;

namespace MiraLor
{
    /// <summary>
    /// Runs an operation while showing its progress: the operation starts when the dialog is shown
    /// and the dialog closes when it ends. Cancel, or closing the dialog, cancels the operation.
    /// The caller awaits GetOperationTask() after ShowDialog to see how the operation ended.
    /// </summary>
    public class ProgressDialog : DialogWindow2
    {
        private readonly OperationViewModel operation;
        private Task operationTask;

        public ProgressDialog(OperationViewModel operation)
        {
            this.operation = operation;
            DataContext = operation;
            SizeToContent = SizeToContent.Height;
            Width = 400;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetBinding(TitleProperty, new Binding(nameof(OperationViewModel.Title)));

            var progress = new ProgressControl();
            progress.SetBinding(ProgressControl.ProgressProperty, new Binding(nameof(OperationViewModel.Progress)));
            progress.SetBinding(ProgressControl.TextProperty, new Binding(nameof(OperationViewModel.Text)));
            progress.SetBinding(ProgressControl.IsIndeterminateProperty, new Binding(nameof(OperationViewModel.IsIndeterminate)));

            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(16, 0, 16, 16), HorizontalAlignment = HorizontalAlignment.Right };
            cancel.Click += (sender, e) => operation.CancelAsync();

            var panel = new StackPanel();
            panel.Children.Add(progress);
            panel.Children.Add(cancel);
            Content = panel;

            Loaded += OnLoaded;
        }

        /// <summary>
        /// The operation's task; a completed task when the dialog was never shown.
        /// </summary>
        public Task GetOperationTask()
        {
            return operationTask ?? Task.CompletedTask;
        }

        protected override void OnBeforeClosing()
        {
            if (operationTask is { IsCompleted: false })
            {
                operation.CancelAsync();
            }
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            operationTask = operation.StartAsync();
            try
            {
                await operationTask;
            }
            catch (Exception)
            {
                // The caller sees the failure through GetOperationTask().
            }

            Close();
        }
    }
}
