using System.Windows;

namespace PowerPoint
{
    /// <summary>
    /// The Insert tab's table dialog: the numbers of columns and rows of the table that the view model inserts on the
    /// current slide when the user says OK (each a whole number of at least one).
    /// </summary>
    public partial class SlideTableDialog : Window
    {
        public SlideTableDialog()
        {
            InitializeComponent();
        }

        public int Columns { get; private set; }

        public int Rows { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (int.TryParse(ColumnsBox.Text, out int columns) && columns > 0 && int.TryParse(RowsBox.Text, out int rows) && rows > 0)
            {
                Columns = columns;
                Rows = rows;
                DialogResult = true;
            }
        }
    }
}
