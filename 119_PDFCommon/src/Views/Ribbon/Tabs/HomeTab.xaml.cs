using System.Windows;

namespace PDFCommon.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for HomeTab.xaml
    /// </summary>
    public partial class HomeTab 
    {
        /// <summary>
        /// Tab content is declared in the XAML.
        /// </summary>
        public HomeTab()
        {
            InitializeComponent();
        }
    }
}
