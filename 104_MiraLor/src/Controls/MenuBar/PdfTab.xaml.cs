using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls.MenuItems;
using MiraLor.Utils;
using MiraLor.Utils.Products;
using OfficeSuite;

namespace MiraLor.Controls.MenuBar
{
    /// <summary>
    /// Interaction logic for PdfTab.xaml
    /// </summary>
    public partial class PdfTab
    {
        // Using a DependencyProperty as the backing store for PDFImportSupport.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PDFImportSupportProperty =
            DependencyProperty.Register("PDFImportSupport", typeof(bool), typeof(PdfTab), new PropertyMetadata(true));

        /// <summary>
        /// The PDF tab's contents are defined in its XAML.
        /// </summary>
        public PdfTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true, per the property metadata, until set or bound otherwise.
        /// </summary>
        public bool PDFImportSupport
        {
            get => (bool)GetValue(PDFImportSupportProperty);
            set => SetValue(PDFImportSupportProperty, value);
        }
    }
}
