/*
 * Automation peer that always reports its TextBlock as a control element, so UI Automation clients
 * walking the control view see it.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Controls;

public class AutomatableTextBlockAutomationPeer : TextBlockAutomationPeer
{
    public AutomatableTextBlockAutomationPeer(TextBlock owner) : base(owner)
    {
    }

    protected override bool IsControlElementCore()
    {
        return true;
    }
}
