/*
 * Ribbon view whose content is defined in its XAML; the constructor only loads that markup.
 */
using MiraLor.Controls.Ribbon;
using MiraLor.ResourceManagement.ControlEnhancers;
using PowerPoint.View.Ribbon.Tabs;

namespace PowerPoint
{
    /// <summary>
    /// Interaction logic for PPTRibbon.xaml
    /// </summary>
    public partial class PPTRibbon : OfficeRadRibbonView
    {
        public PPTRibbon()
        {
            InitializeComponent();
        }
    }
}
