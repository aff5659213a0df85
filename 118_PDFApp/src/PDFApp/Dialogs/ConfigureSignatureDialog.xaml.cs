using MiraLor;

namespace PDFApp.Dialogs
{
    /// <summary>
    /// Interaction logic for ConfigureSignatureDialog.xaml
    /// </summary>
    public partial class ConfigureSignatureDialog : DialogWindowBase
    {
        /// <summary>
        /// Only loads the XAML layout.
        /// </summary>
        public ConfigureSignatureDialog()
        {
            InitializeComponent();
        }
    }
}
