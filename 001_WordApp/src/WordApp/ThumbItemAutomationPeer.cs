/*
 * Exposes one ruler thumb to UI Automation. Its name is the thumb's tooltip and its automation id
 * is built from type and index. Its bounds are the thumb geometry shifted by the parent ruler's
 * screen origin. The peer always reports itself as an enabled, on-screen control element.
 */
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Media;

namespace WordApp
{
    public class ThumbItemAutomationPeer : FrameworkElementAutomationPeer
    {
        private ThumbItemData Owner { get; }
        private readonly Matrix tranformMatrix;

        public ThumbItemAutomationPeer(PixelRuler parentRuler, ThumbItemData owner) : base(owner)
        {
            Owner = owner;
            // The ruler's screen origin is captured once here. PixelRulerAutomationPeer builds new
            // peers on each children query, which refreshes it.
            var screenZeroPoint = parentRuler.PointToScreen(new Point(0, 0));

            tranformMatrix = new Matrix();
            tranformMatrix.Translate(screenZeroPoint.X, screenZeroPoint.Y);
        }

        protected override string GetClassNameCore()
        {
            return "ThumbItemData";
        }

        protected override string GetAutomationIdCore()
        {
            // For example, type 1 and index 2 give "Thumb_1_2".
            return $"Thumb_{Owner.type}_{Owner.index}";
        }

        protected override string GetNameCore()
        {
            return Owner.Tooltip;
        }

        protected override Rect GetBoundingRectangleCore()
        {
            // A thumb with no geometry reports Rect.Empty.
            if (Owner.itemGeometry != null)
            {
                var bounds = Owner.itemGeometry.Bounds;
                bounds.Transform(tranformMatrix);
                return bounds;
            }
            return Rect.Empty;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override bool IsEnabledCore()
        {
            return true;
        }

        protected override bool IsOffscreenCore()
        {
            return false;
        }
    }
}
