using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.App.Windows
{
    /// <summary>
    /// Interaction logic for ChangeLoginWindow.xaml.
    /// </summary>
    public partial class ChangeLoginWindow : DialogWindow2
    {
        /// <summary>
        /// Only loads the XAML; behaviour comes from the markup.
        /// </summary>
        public ChangeLoginWindow()
        {
            InitializeComponent();
        }
    }
}
