using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace WordApp
{
    /// <summary>
    /// The print preview's page navigation (WordDocumentPrintPreview's xNavigationControl): a button for the previous
    /// and one for the next page, running the commands it is given; the preview's arrow keys run them too.
    /// </summary>
    public class PrintPreviewNavigationControl : StackPanel
    {
        public static readonly DependencyProperty PrevPageCommandProperty = DependencyProperty.Register(
            nameof(PrevPageCommand), typeof(ICommand), typeof(PrintPreviewNavigationControl), new PropertyMetadata(null));

        public static readonly DependencyProperty NextPageCommandProperty = DependencyProperty.Register(
            nameof(NextPageCommand), typeof(ICommand), typeof(PrintPreviewNavigationControl), new PropertyMetadata(null));

        public PrintPreviewNavigationControl()
        {
            Orientation = Orientation.Horizontal;
            Children.Add(CreateButton(PrevPageCommandProperty, "<"));
            Children.Add(CreateButton(NextPageCommandProperty, ">"));
        }

        public ICommand PrevPageCommand
        {
            get => (ICommand)GetValue(PrevPageCommandProperty);
            set => SetValue(PrevPageCommandProperty, value);
        }

        public ICommand NextPageCommand
        {
            get => (ICommand)GetValue(NextPageCommandProperty);
            set => SetValue(NextPageCommandProperty, value);
        }

        private Button CreateButton(DependencyProperty command, string content)
        {
            var button = new Button { Content = content };
            button.SetBinding(Button.CommandProperty, new Binding(command.Name) { Source = this });
            return button;
        }
    }
}
