/*
 * Code-behind that loads the picker's XAML and carries one style in a plain settable property.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Context
{
    public partial class FontColorPicker : UserControl
    {
        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be a binding target
        /// and raises no change notification.
        /// </summary>
        public Style ColorPickerStyle { get; set; }

        public FontColorPicker()
        {
            InitializeComponent();
        }
    }
}
