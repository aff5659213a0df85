namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for SelectedBorder.xaml
    /// </summary>
    public partial class SelectedBorder
    {
        /// <summary>
        /// Only loads the XAML. All behaviour is in the markup.
        /// </summary>
        public SelectedBorder()
        {
            InitializeComponent();
        }
    }
}
