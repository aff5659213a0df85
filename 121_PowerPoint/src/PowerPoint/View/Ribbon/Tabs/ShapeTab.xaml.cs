using MiraLor.Controls.Ribbon;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for ShapeTab.xaml
    /// </summary>
    public partial class ShapeTab : OfficeRadRibbonTab
    {
        /// <summary>
        /// This is the shape formatting tab. All of its content is defined in the XAML.
        /// </summary>
        public ShapeTab()
        {
            InitializeComponent();
        }
    }
}
