namespace SpreadsheetApp
{
    using MiraLor.Toolbars;

    /// <summary>
    /// Interaction logic for SheetMenubar.xaml
    /// </summary>
    public partial class SheetMenubar : MenuBar
    {
        /// <summary>
        /// Loads the menu defined in SheetMenubar.xaml.
        /// </summary>
        public SheetMenubar()
        {
            this.InitializeComponent();
        }
    }
}
