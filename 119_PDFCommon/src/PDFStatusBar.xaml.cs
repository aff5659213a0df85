/*
 * Status bar control whose GoToPage starts manual page-number entry in its page navigation
 * element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq.Expressions;
using MiraLor;
using MiraLor.Controls;

namespace PDFCommon
{
    public partial class PdfStatusBar : UserControl
    {
        public PdfStatusBar()
        {
            InitializeComponent();
        }

        public void GoToPage()
        {
            // Does nothing when the navigation element is null.
            OfficePageNavigation?.StartManualInput();
        }
    }
}
