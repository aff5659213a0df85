/*
 * A markup extension that evaluates to a popup placement callback, which puts the popup just below
 * its target, shifted 4 units left, with its top overlapping the target's bottom edge by 4 units.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace OfficeSuite.Wpf.Controls.AiBubble
{
    public class AiBubblePopupPlacementHelper : MarkupExtension
    {
        private static int xOffset = -4; //left offset from target left
        private static int yOffset = -4; //top offset from target bottom 

        /// <summary>
        /// Each read creates a new delegate bound to GetSimplePlacement.
        /// </summary>
        public CustomPopupPlacementCallback SimplePlacementCallback => new CustomPopupPlacementCallback(GetSimplePlacement);

        /// <summary>
        /// The popup size and the offset argument are ignored. For a target 30 units high, the only
        /// placement point is (-4, 26), measured from the target's top-left corner.
        /// </summary>
        public CustomPopupPlacement[] GetSimplePlacement(Size popupSize, Size targetSize, System.Windows.Point offset)
        {
            return new CustomPopupPlacement[] {
                new CustomPopupPlacement()
                {
                    Point = new System.Windows.Point(xOffset, targetSize.Height + yOffset)
                }
            };
        }

        /// <summary>
        /// Returning the callback makes the extension evaluate to the delegate itself wherever it
        /// is used in markup.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return SimplePlacementCallback;
        }
    }
}
