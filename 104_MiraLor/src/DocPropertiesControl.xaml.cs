using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// UserControl which can be used to observe or edit document properties.
    /// </summary>
    public partial class DocPropertiesControl : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DocPropertiesControl()
        {
            // Builds the ListBox declared in the XAML; xDocProperties is null before this call.
            this.InitializeComponent();
        }

        /// <summary>
        /// Clears the selection whenever an item gets selected.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Setting SelectedIndex to -1 raises SelectionChanged again, but with nothing
                // added, so the check above stops the loop. The list therefore only displays
                // properties and never keeps a selection.
                xDocProperties.SelectedIndex = -1;
            }
        }
    }
}
