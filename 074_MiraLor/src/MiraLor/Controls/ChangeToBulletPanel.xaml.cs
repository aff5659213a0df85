/*
 * Code-behind for a StackPanel that loads its markup and, while AutomatableContainers.Enabled
 * holds, answers UI Automation with an AutomatableContainerPeer; with the switch off, WPF gets the
 * ordinary StackPanel peer.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for ChangeToBulletPanel.xaml
    /// </summary>
    public partial class ChangeToBulletPanel : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if(!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }
            return new AutomatableContainerPeer(this);
        }

        public ChangeToBulletPanel()
        {
            InitializeComponent();
        }
    }
}
