using System.Windows.Controls;


namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for GroupControl.xaml
    /// </summary>
    public partial class GroupControl : UserControl
    {

        public GroupControl()
        {
            // All of this panel's content comes from its markup.
            InitializeComponent();

            
        }

    }
}
