/*
 * Grid that returns a FrameworkElementAutomationPeer when AutomationTestModeEnabled is set, which
 * makes it visible to UI automation; otherwise it uses the Grid's default peer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace PDFEditorApp.Controls
{
    public class GridWithAutomationPeer : Grid
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (MiraLor.AppConfiguration.AutomationTestModeEnabled)
                return new FrameworkElementAutomationPeer(this);

            return base.OnCreateAutomationPeer();
        }
    }
}
