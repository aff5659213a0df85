/*
 * Automation peer for each data item in the banderols panel, exposing the item to UI Automation as
 * a list item with class name BanderolsItem.
 */
using System.Windows.Automation.Peers;

namespace MiraLor.Banderols.UI.BanderolsPanel;

internal class BanderolsItemAutomationPeer : ItemAutomationPeer
{
	public BanderolsItemAutomationPeer(object item, ItemsControlAutomationPeer parentPeer)
		: base(item, parentPeer)
	{
	}

	protected override string GetClassNameCore()
	{
		return "BanderolsItem";
	}

	protected override AutomationControlType GetAutomationControlTypeCore()
	{
		return AutomationControlType.ListItem;
	}
}
