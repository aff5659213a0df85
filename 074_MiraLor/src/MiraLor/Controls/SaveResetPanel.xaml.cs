namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for SaveResetPanel.xaml
    /// </summary>
    public partial class SaveResetPanel
    {
        /// <summary>
        /// Only loads the XAML. All behaviour is in the markup.
        /// </summary>
        public SaveResetPanel()
        {
            InitializeComponent();
        }
    }
}
