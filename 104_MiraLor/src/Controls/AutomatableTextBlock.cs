/*
 * TextBlock variant whose custom automation peer makes UI Automation count it as a control
 * element.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Controls;

public class AutomatableTextBlock : TextBlock
{
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new AutomatableTextBlockAutomationPeer(this);
    }
}
