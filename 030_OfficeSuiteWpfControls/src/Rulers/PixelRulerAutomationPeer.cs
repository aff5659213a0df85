/*
 * Exposes a PixelRuler to UI Automation. The bounding rectangle starts at the ruler's PageStart
 * along its axis, converted to screen coordinates. Its Length and cross-axis size are scaled by
 * the current DPI factor, and IsVertical decides which axis is which. The children are one
 * ThumbItemAutomationPeer for each thumb item in every ThumbItems group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using QuareFen.Wpf.Utils;
using System.Windows.Automation.Peers;

namespace OfficeSuite.Wpf.Controls.Rulers;

public class PixelRulerAutomationPeer : FrameworkElementAutomationPeer
{
	private PixelRuler Owner { get; }

	public PixelRulerAutomationPeer(PixelRuler owner)
		: base(owner)
	{
		Owner = owner;
	}

	protected override string GetClassNameCore()
	{
		return Owner.GetType().ToString();
	}

	protected override Rect GetBoundingRectangleCore()
	{
		return Owner.IsVertical ? VerticalRect : HorizontalRect;
	}

	private Rect HorizontalRect
	{
		get
		{
			// The origin comes from PointToScreen, while only the size is multiplied by the DPI
			// scale factor.
			return new Rect(
				Owner.PointToScreen(new Point(Owner.PageStart, 0)),
				new Size(UIHelper.GetCurrentDPIScaleFactor() * Owner.Length,
					UIHelper.GetCurrentDPIScaleFactor() * Owner.Height));
		}
	}

	private Rect VerticalRect =>
		new(
			Owner.PointToScreen(new Point(0, Owner.PageStart)),
			new Size(UIHelper.GetCurrentDPIScaleFactor() * Owner.Width,
				UIHelper.GetCurrentDPIScaleFactor() * Owner.Length));

	protected override List<AutomationPeer> GetChildrenCore()
	{
		List<AutomationPeer> children = new List<AutomationPeer>();

		// A ruler that is not attached to a presentation source reports no children.
		if (PresentationSource.FromVisual(Owner) == null)
		{
			return children;
		}

		foreach (KeyValuePair<RulerThumbTypes, List<ThumbItemData>> item in Owner.ThumbItems)
		{
			children.AddRange(item.Value.Select(x => new ThumbItemAutomationPeer(Owner, x)));
		}

		return children;
	}
}
