/*
 * Code-behind for the bullet start StackPanel, which loads its markup and gives UI Automation an
 * AutomatableContainerPeer when AutomatableContainers.Enabled is true, falling back to the base
 * peer otherwise.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using DocumentLibrary;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Interaction logic for BulletStartPicker.xaml
    /// </summary>
    public partial class BulletStartPicker : StackPanel
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if(!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }
            return new AutomatableContainerPeer(this);
        }

        public BulletStartPicker()
        {
            InitializeComponent();
        }
    }
}
