using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace MiraLor
{
    /// <summary>
    /// A progress bar (0 to 100) with the text of what is in progress above it, for the progress
    /// windows and dialogs.
    /// </summary>
    public class ProgressControl : UserControl
    {
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            nameof(Progress), typeof(double), typeof(ProgressControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(ProgressControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register(
            nameof(IsIndeterminate), typeof(bool), typeof(ProgressControl), new PropertyMetadata(false));

        public ProgressControl()
        {
            var textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(Text)) { Source = this });

            var bar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 6 };
            bar.SetBinding(RangeBase.ValueProperty, new Binding(nameof(Progress)) { Source = this });
            bar.SetBinding(ProgressBar.IsIndeterminateProperty, new Binding(nameof(IsIndeterminate)) { Source = this });

            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(textBlock);
            panel.Children.Add(bar);
            Content = panel;
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }
    }
}
