/*
 * Code-behind for the PDF viewer splash screen, which only loads its XAML on top of the shared
 * splash-screen base window.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Markup;
using MiraLor;

namespace PDFViewerApp.Views
{
    /// <summary>
    /// Interaction logic for PDFViewerSplashScreenWindow.xaml
    /// </summary>
    public partial class PDFViewerSplashScreenWindow : SplashScreenWindowBase {

        public PDFViewerSplashScreenWindow()
        {
            InitializeComponent();
        }

    }
}
