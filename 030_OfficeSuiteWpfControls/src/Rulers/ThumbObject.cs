/*
 * Data carried by ruler thumbs: a thumb type and index, plus, for drawable thumbs, their location,
 * model position in twips, geometry, tooltip and update and delete callbacks. Extension methods
 * treat a thumb as a paragraph item when its index equals one of the four indent thumb values, and
 * as a section item otherwise. An automation peer exposes each thumb to UI Automation. It builds
 * the automation id from the type and index, and computes screen bounds from the thumb geometry,
 * the DPI factor and the ruler's screen origin.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using QuareFen.Wpf.Utils;
using static quarefen.MeasureTypes;

namespace OfficeSuite.Wpf.Controls.Rulers
{
    public class ThumbObject : FrameworkElement
    {
        public RulerThumbTypes type;
        public int index;
    }

    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ThumbItemData : ThumbObject
    {
        public Point location;

        public Twips positionInModel;
        public Geometry itemGeometry;
        public string Tooltip;
        public Predicate<double> updateAction;
        public Action deleteAction;

        public bool CanBeDeleted;

        private string DebuggerDisplay => $"Location: {location} Tooltip: {Tooltip}";
    }

    public static class ThumbItemExtensions
    {
        public static bool IsParagraphItem(this ThumbObject thumbObject) =>
            thumbObject.index == (int)ThumbItem.FirstLineIndentThumb ||
            thumbObject.index == (int)ThumbItem.HangingIndentThumb ||
            thumbObject.index == (int)ThumbItem.LeftIndentThumb ||
            thumbObject.index == (int)ThumbItem.RightIndentThumb;

        /// <summary>
        /// Any index that is not one of the four indent thumbs counts as a section item, including
        /// values that match no ThumbItem.
        /// </summary>
        public static bool IsSectionItem(this ThumbObject thumbObject) =>
            !thumbObject.IsParagraphItem();
    }

    public class ThumbItemAutomationPeer : FrameworkElementAutomationPeer
    {
        private readonly Matrix tranformMatrix;

        private ThumbItemData Owner { get; }

        public ThumbItemAutomationPeer(PixelRuler parentRuler, ThumbItemData owner) : base(owner)
        {
            Owner = owner;

            // The ruler's screen origin is read once, when the peer is built, and reused for every
            // bounds query.
            var rulerBounds = parentRuler.PointToScreen(new Point());
            tranformMatrix = new Matrix();
            tranformMatrix.Translate(rulerBounds.X, rulerBounds.Y);
        }

        protected override string GetClassNameCore() => "ThumbItemData";

        /// <summary>
        /// Index is zero-based and the id counts from 1, so a thumb of type T at index 0 gets
        /// "TRulerThumb1".
        /// </summary>
        protected override string GetAutomationIdCore() => $"{Owner.type}RulerThumb{Owner.index + 1}";

        protected override string GetNameCore() => Owner.Tooltip;


        protected override Rect GetBoundingRectangleCore()
        {
            if (Owner.itemGeometry != null)
            {
                Rect itemBounds = Owner.itemGeometry.Bounds;
                // The position and the size are both scaled by the DPI factor.
                itemBounds = new Rect(new Point(itemBounds.X * UIHelper.GetCurrentDPIScaleFactor(), itemBounds.Y * UIHelper.GetCurrentDPIScaleFactor()), new Size(itemBounds.Width * UIHelper.GetCurrentDPIScaleFactor(), itemBounds.Height * UIHelper.GetCurrentDPIScaleFactor()));
                // The geometry bounds are relative to the ruler, so after scaling they are shifted
                // by the ruler's screen origin. Example: bounds at (10, 4) with a factor of 1.5
                // and the ruler at screen (200, 100) give (215, 106).
                itemBounds.Transform(tranformMatrix);
                return itemBounds;
            }
            else
                return Rect.Empty;

        }

        protected override bool IsControlElementCore() => true;

        protected override bool IsEnabledCore() => true;

        protected override bool IsOffscreenCore() => false;
    }
}
