using System.Windows.Controls;

namespace WordApp
{
    /// <summary>
    /// The file menu's print settings view for a word document: WordFactoryCreator gives it to the print page, whose
    /// item (PrintFileMenuItem) is its data context.
    /// </summary>
    public partial class WordFileMenuPrintSettings : UserControl
    {
        public WordFileMenuPrintSettings()
        {
            InitializeComponent();
        }
    }
}
