/*
 * Code-behind for a font-name combo that loads its XAML and, when Enter is pressed, moves focus
 * away to the application's main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Context
{
    public partial class FontNameCombo : UserControl
    {
        public bool AvoidRestoreFocusToMainWindow { get; set; }

        public FontNameCombo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so Enter is seen before the combo box handles it; the event is
        /// not marked handled and continues on.
        /// </summary>
        private void comboFont_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Application.Current.MainWindow.Focus();
            }
        }
    }
}
