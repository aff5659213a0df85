using MiraLor.Controls.Ribbon;

namespace PowerPoint.View.Ribbon.Tabs
{
    /// <summary>
    /// The Transitions tab: the current slide's transition applied to every slide (PowerPointViewModel's
    /// ApplyTransitionToAllCommand, through the engine's slide transition editor).
    /// </summary>
    public partial class TransitionsTab : OfficeRadRibbonTab
    {
        public TransitionsTab()
        {
            InitializeComponent();
        }
    }
}
