/*
 * Declares an overlay control that picks its UI automation peer from a global switch.
 */
using QuareFen.Wpf.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

#nullable disable
namespace MiraLor.Controls;

public class EmptyDocumentOverlay : Control
{
    public EmptyDocumentOverlay() => this.DefaultStyleKey = typeof (EmptyDocumentOverlay);

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        // When the switch is on, a container peer wrapping this control replaces the default peer.
        return !AutomatableContainers.Enabled 
            ? base.OnCreateAutomationPeer() 
            : (AutomationPeer) new AutomatableContainerPeer((FrameworkElement) this);
    }
}
