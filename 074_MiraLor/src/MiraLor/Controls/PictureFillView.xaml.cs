/*
 * Code-behind for the picture fill panel. Its only logic handles a pick in the textures drop-down
 * list: it clears the list's selection and closes the drop-down.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DocumentLibrary;
using QuareFen.Logging;
using QuareFen.Wpf.Utils;
using MiraLor.FileSystemIO;
using MiraLor.Utils;
using OfficeSuite.Localization.Resources;
using OnlineImageSearch;
using Path = System.IO.Path;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for PictureFillView.xaml
    /// </summary>
    public partial class PictureFillView : UserControl
    {
        public PictureFillView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This only acts while the drop-down is open. Clearing SelectedItem lets the same texture
        /// be picked again as a new selection. Assigning null raises this handler once more, and
        /// that second run finds nothing left to clear before the drop-down is closed.
        /// </summary>
        private void Textures_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TexturesDropDownButton.IsOpen)
            {
                if (sender is ListBox listBox)
                {
                    listBox.SelectedItem = null;
                    TexturesDropDownButton.IsOpen = false;
                }
            }
        }
    }
}
