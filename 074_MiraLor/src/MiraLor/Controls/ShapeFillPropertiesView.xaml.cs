/*
 * Code-behind for the shape fill properties panel; it only loads its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ShapeFillPropertiesView.xaml
    /// </summary>
    public partial class ShapeFillPropertiesView : UserControl
    {
        public ShapeFillPropertiesView()
        {
            InitializeComponent();
        }
    }
}
