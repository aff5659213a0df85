/*
 * Automation peer for BanderolItemContainer that reports the container as a list item with class
 * name BanderolItem. The container appears in both the control view and the content view of the
 * automation tree.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace MiraLor.Banderols.UI.BanderolsPanel;

internal class BanderolItemContainerAutomationPeer : FrameworkElementAutomationPeer
{
	public BanderolItemContainerAutomationPeer(BanderolItemContainer owner)
		: base(owner)
	{
	}

	protected override string GetClassNameCore()
	{
		return "BanderolItem";
	}

	protected override AutomationControlType GetAutomationControlTypeCore()
	{
		return AutomationControlType.ListItem;
	}

	protected override bool IsControlElementCore()
	{
		return true;
	}

	protected override bool IsContentElementCore()
	{
		return true;
	}
}
