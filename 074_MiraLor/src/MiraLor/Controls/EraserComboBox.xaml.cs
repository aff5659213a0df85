namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for EraserComboBox.xaml
    /// </summary>
    public partial class EraserComboBox
    {
        /// <summary>
        /// Only loads the XAML. All behaviour is in the markup.
        /// </summary>
        public EraserComboBox()
        {
            InitializeComponent();
        }
    }
}
