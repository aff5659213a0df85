/*
 * Code-behind for the solid fill panel; it only loads its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for SolidFillView.xaml
    /// </summary>
    public partial class SolidFillView : UserControl
    {
        public SolidFillView()
        {
            InitializeComponent();
        }
    }
}
