using System.Collections.Generic;
using System.Windows;

namespace PowerPoint
{
    /// <summary>
    /// The Insert tab's hyperlink dialog: what a ViewModelHyperlink holds (its kind, text and address in 104's
    /// HyperlinkTabControl, e-mail and subject, or a slide of the presentation), which IViewModelSlide.InsertHyperlink puts
    /// on the selection when the user says OK.
    /// </summary>
    public partial class HyperlinkDialog : Window
    {
        public HyperlinkDialog(ViewModelHyperlink hyperlink, IEnumerable<Item> slides)
        {
            InitializeComponent();
            Slides.ItemsSource = slides;
            DataContext = hyperlink;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
