namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for SelectObjectsButton.xaml
    /// </summary>
    public partial class SelectObjectsButton
    {
        /// <summary>
        /// Only loads the XAML. All behaviour is in the markup.
        /// </summary>
        public SelectObjectsButton()
        {
            InitializeComponent();
        }
    }
}
