/*
 * Code-behind for the sharable link control; its only logic is loading the XAML content on
 * construction.
 */
using MiraLor.ViewModels;
using System.Windows;
using System.Windows.Controls;
using MiraLor;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for GenerateSharableLinkUserControl.xaml
    /// </summary>
    public partial class GenerateSharableLinkUserControl : System.Windows.Controls.UserControl
    {
        public GenerateSharableLinkUserControl()
        {
            // Loads the markup-defined content, which must happen before any named element is
            // used.
            InitializeComponent();
        }
    }
}
