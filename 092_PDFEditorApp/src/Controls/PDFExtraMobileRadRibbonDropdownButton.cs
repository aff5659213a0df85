/*
 * Dropdown button that places its popup through a custom placement callback, 4 units below the
 * button.
 */
using QuareFen.Wpf.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PDFEditorApp.Controls
{
    internal class PDFExtraMobileRadRibbonDropdownButton : DropDownButton
    {
        private const int PopupVerticalOffset = 4;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            CustomPopupPlacementCallback += OnCustomPopupPlacement;
        }

        private CustomPopupPlacement[] OnCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // The direction comes from a resource named "FlowDirection", not from the element's
            // FlowDirection property. In right-to-left mode the popup's x is minus the button
            // width.
            if (FindResource("FlowDirection") is FlowDirection direction && direction == FlowDirection.RightToLeft)
                return new[]
                {
                    new CustomPopupPlacement
                    {
                        Point = new Point(-targetSize.Width, targetSize.Height + PopupVerticalOffset)
                    }
                };

            return new[]
            {
                new CustomPopupPlacement
                {
                    // Aligns the right edges: x = target width − popup width. Example: a button 40
                    // wide and a popup 200 wide give x = −160.
                    Point = new Point(targetSize.Width - popupSize.Width, targetSize.Height + PopupVerticalOffset)
                }
            };
        }
    }
}
