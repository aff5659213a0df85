/*
 * A Grid whose UI Automation peer depends on the AutomatableContainers.Enabled switch: a container
 * peer when it is on, the standard Grid peer when it is off.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;

namespace MiraLor
{
    /// <summary>
    /// Interaction logic for DropIndicator.xaml
    /// </summary>
    public partial class DropIndicator : Grid
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }

            return new AutomatableContainerPeer(this);
        }

        public DropIndicator()
        {
            InitializeComponent();
        }
    }
}
