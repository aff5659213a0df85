/*
 * Content container for a banderol item that gives UI Automation its own peer type instead of the
 * default one.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Banderols.UI.BanderolsPanel;

public class BanderolItemContainer : ContentControl
{
	protected override AutomationPeer OnCreateAutomationPeer()
	{
		return new BanderolItemContainerAutomationPeer(this);
	}
}
