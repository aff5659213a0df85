/*
 * Hosts the AI bubble's content, exposes a bindable IsOpen flag that defaults to false, and marks
 * mouse presses on its outer border as handled.
 */
namespace OfficeSuite.Wpf.Controls.AiBubble
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AiBubbleControl.xaml
    /// </summary>
    public partial class AiBubbleControl : UserControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(AiBubbleControl), new PropertyMetadata(false));

        public AiBubbleControl()
        {
            // InitializeComponent loads the markup, which must run before any named element such
            // as the outer border exists.
            this.InitializeComponent();
        }

        public bool IsOpen
        {
            get => (bool)this.GetValue(IsOpenProperty);
            set => this.SetValue(IsOpenProperty, value);
        }

        private void xOuterBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // prevents clicking inside the box from closing the popup
            e.Handled = true;
        }
    }
}
