/*
 * Automation peer for BanderolsPanelControl that presents the panel as a list and falls back to a
 * fixed name when none is set. It creates a BanderolsItemAutomationPeer for each item.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Banderols.UI.BanderolsPanel;

internal class BanderolsPanelControlAutomationPeer : ItemsControlAutomationPeer
{
	private const string DefaultName = "Banderols Panel";

	public BanderolsPanelControlAutomationPeer(BanderolsPanelControl owner)
		: base(owner)
	{
	}

	protected override string GetClassNameCore()
	{
		return "BanderolsPanelControl";
	}

	protected override string GetNameCore()
	{
		var name = base.GetNameCore();
		// A null or empty name from the base peer is replaced by DefaultName, so screen readers
		// always get a label.
		return string.IsNullOrEmpty(name) ? DefaultName : name;
	}

	protected override AutomationControlType GetAutomationControlTypeCore()
	{
		return AutomationControlType.List;
	}

	protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
	{
		return new BanderolsItemAutomationPeer(item, this);
	}
}
