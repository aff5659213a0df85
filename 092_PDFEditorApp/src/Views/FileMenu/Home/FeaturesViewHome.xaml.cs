/*
 * Code-behind for a home-screen user control; the constructor only loads the XAML-defined content
 * and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using PDFEditorApp.Utils;
using MiraLor;

namespace PDFEditorApp.Views.FileMenu.Home
{
    /// <summary>
    /// Interaction logic for FeaturesViewHome.xaml
    /// </summary>
    public partial class FeaturesViewHome : UserControl
    {
        public FeaturesViewHome()
        {
            InitializeComponent();
        }
    }
}
