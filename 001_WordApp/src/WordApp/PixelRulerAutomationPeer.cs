/*
 * Exposes a PixelRuler to UI Automation. It reports the ruler's bounds and one child peer for each
 * thumb item across all of its thumb collections.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;

namespace WordApp
{
    public class PixelRulerAutomationPeer : FrameworkElementAutomationPeer
    {
        private PixelRuler Owner { get; }

        public PixelRulerAutomationPeer(PixelRuler owner) : base(owner)
        {
            Owner = owner;
        }

        protected override string GetClassNameCore()
        {
            // Uses the runtime type, so a derived ruler such as VerticalPixelRuler reports its own
            // full type name.
            return Owner.GetType().ToString();
        }

        protected override Rect GetBoundingRectangleCore()
        {
            // The origin is the screen point of (PageStart, 0), and the size is the ruler's Length
            // by its Height.
            var rect = new Rect(Owner.PointToScreen(new Point(Owner.PageStart, 0)),
                new Size(Owner.Length, Owner.Height));

            return rect;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> peers = new List<AutomationPeer>();
            // ThumbItems holds sequences of thumbs, and these are flattened into one list. New
            // child peers are built on every call.
            foreach (var item in Owner.ThumbItems)
            {
                peers.AddRange(item.Select(x => new ThumbItemAutomationPeer(Owner, x)));
            }

            return peers;
        }
    }
}
