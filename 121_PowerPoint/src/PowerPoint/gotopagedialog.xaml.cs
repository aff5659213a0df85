using QuareFen.Wpf.Dialogs;
using System.Windows;

namespace PowerPoint
{
    /// <summary>
    /// Interaction logic for gotopagedialog.xaml
    /// </summary>
    public partial class GotoPageDialog : DialogWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GotoPageDialog"/> class
        /// </summary>
        public GotoPageDialog()
        {
            this.InitializeComponent();
            // Bindings without an explicit source resolve against this dialog's own properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Gets or sets the pageCount property.
        /// </summary>
        public int PageCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the pageNumber property
        /// </summary>

        public int PageNumber
        {
            get;
            set;
        }


        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting this closes a modal dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
