/*
 * An ink brush opacity drop-down whose slider commits the opacity when the mouse is released.
 */
using Fluent;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;
using System.Windows;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for TransparencyComboBox.xaml
    /// </summary>
    public partial class TransparencyComboBox : UserControl
    {
        public TransparencyComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The drop-down is closed first, and the opacity is committed only when the DataContext is
        /// an InkBrushViewModel.
        /// </summary>
        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TransparencyDropDown.IsDropDownOpen = false;
            (DataContext as InkBrushViewModel)?.CommitOpacity();
        }
    }

}
