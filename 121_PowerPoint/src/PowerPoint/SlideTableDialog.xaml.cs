using System.Windows;
using MiraLor;

namespace PowerPoint
{
    /// <summary>
    /// The Insert tab's table dialog: the numbers of columns and rows of the table that the view model inserts on the
    /// current slide when the user says OK, in 104's InsertTableControl on its InsertTableControlViewModel (which checks
    /// their ranges).
    /// </summary>
    public partial class SlideTableDialog : Window
    {
        private readonly InsertTableControlViewModel table = new InsertTableControlViewModel();

        public SlideTableDialog()
        {
            InitializeComponent();
            DataContext = table;
        }

        public int Columns => (int)table.NumberColumns;

        public int Rows => (int)table.NumberRows;

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (InsertTable.ValidateInput())
            {
                DialogResult = true;
            }
        }
    }
}
