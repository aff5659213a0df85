/*
 * Code-behind for the stroke properties view; the constructor only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ShapeStrokePropertiesView.xaml
    /// </summary>
    public partial class ShapeStrokePropertiesView : UserControl
    {
        public ShapeStrokePropertiesView()
        {
            InitializeComponent();
        }
    }
}
