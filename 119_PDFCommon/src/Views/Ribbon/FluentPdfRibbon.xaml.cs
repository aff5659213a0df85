using Fluent;

namespace PDFCommon.Views.Ribbon
{
    /// <summary>
    /// Interaction logic for FluentPdfRibbon.xaml
    /// </summary>
    public partial class FluentPdfRibbon : Fluent.Ribbon
    {
        /// <summary>
        /// Ribbon layout lives entirely in the XAML.
        /// </summary>
        public FluentPdfRibbon()
        {
            InitializeComponent();
        }
    }
}
