/*
 * Code-behind for the bullet size StackPanel: the constructor loads the markup, and the peer
 * override gives UI Automation an AutomatableContainerPeer while AutomatableContainers.Enabled is
 * set, or else the default StackPanel peer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DocumentLibrary;
using QuareFen.Wpf.Controls;
using TextEditing;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for BulletSizePicker.xaml
    /// </summary>
    public partial class BulletSizePicker : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if(!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }
            return new AutomatableContainerPeer(this);
        }

        public BulletSizePicker()
        {
            InitializeComponent();
        }
    }
}
