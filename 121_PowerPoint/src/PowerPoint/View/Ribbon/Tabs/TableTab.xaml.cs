using MiraLor.Controls.Ribbon;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for TableTab.xaml
    /// </summary>
    public partial class TableTab : OfficeRadRibbonTab
    {
        /// <summary>
        /// This is the table tab. All of its content is defined in the XAML.
        /// </summary>
        public TableTab()
        {
            InitializeComponent();
        }
    }
}
