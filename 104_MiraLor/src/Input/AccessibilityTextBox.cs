/*
 * A text box whose automation peer reports bounds of at least 300 by 50, anchored at the control's
 * top-left corner on screen.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace MiraLor.Input
{
   public class AccessibilityTextBox : TextBox
   {
	   protected override AutomationPeer OnCreateAutomationPeer()
	   {
		   // Creates the peer once and returns that same instance on every later request.
		   return _peer ?? (_peer = new AccessibilityContentAutomationPeer(this));
	   }

	   internal class AccessibilityContentAutomationPeer(AccessibilityTextBox owner) : TextBoxAutomationPeer(owner)
	   {
		   private AccessibilityTextBox Owner { get; } = owner;

		   protected override Rect GetBoundingRectangleCore()
		   {
			   // For example, a 120 by 20 box reports 300 by 50, and a 400 by 30 box reports 400
			   // by 50.
			   return new Rect
			   (
				   Owner.PointToScreen(new Point(0, 0)),
				   new Size(
					   Math.Max(300, Owner.ActualWidth),
					   Math.Max(50, Owner.ActualHeight)
				   )
			   );
		   }
	   }
	   
	   private AutomationPeer _peer;       
	}
}
