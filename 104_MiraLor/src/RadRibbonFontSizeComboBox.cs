using Telerik.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// The ribbon's font size box: lists the usual sizes and takes a typed one; as a ribbon combo box it runs its
    /// Command with the chosen size.
    /// </summary>
    public class RadRibbonFontSizeComboBox : RadRibbonComboBox
    {
        private static readonly string[] Sizes = { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };

        public RadRibbonFontSizeComboBox()
        {
            IsEditable = true;
            ItemsSource = Sizes;
        }
    }
}
