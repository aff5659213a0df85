/*
 * Grid that exposes a container automation peer while AutomatableContainers.Enabled is on, and the
 * default grid peer otherwise.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls;

public partial class AxisGrid : Grid
{
   protected override AutomationPeer OnCreateAutomationPeer()
   {
      return AutomatableContainers.Enabled ? new AutomatableContainerPeer(this) : base.OnCreateAutomationPeer();
   }

   public AxisGrid()
   {
      InitializeComponent();
   }
}
