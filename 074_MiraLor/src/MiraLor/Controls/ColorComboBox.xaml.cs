namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ColorComboBox.xaml
    /// </summary>
    public partial class ColorComboBox
    {
        /// <summary>
        /// Only loads the XAML. All behaviour is in the markup.
        /// </summary>
        public ColorComboBox()
        {
            InitializeComponent();
        }
    }
}
