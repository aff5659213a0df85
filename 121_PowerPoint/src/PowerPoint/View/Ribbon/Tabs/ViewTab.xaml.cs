using MiraLor.Controls.Ribbon;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for ViewTab.xaml
    /// </summary>
    public partial class ViewTab : OfficeRadRibbonTab
    {
        /// <summary>
        /// This is the view tab. All of its content is defined in the XAML.
        /// </summary>
        public ViewTab()
        {
            InitializeComponent();
        }
    }
}
