/*
 * A smart-tag control for a cell that error checking has flagged. ChangeCell records the cell
 * range and the flagged kinds for the tag's menu, and OpenMenu opens that menu. The constructor
 * routes each menu item's command to this control.
 */
using ExcelLibInterop;
using Spreadsheet.Views;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public partial class ErrorCheckSmartTag : GridControl
    {
        public ErrorCheckSmartTag()
            : base(null, AnchorSide.OutsideLeftOrRight, new System.Windows.Point(0, 0))
        {
            InitializeComponent();
            IsZoomAware = false;

            foreach (object item in TagMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    // Without this, a routed command would start from whatever element has
                    // keyboard focus instead of from this tag.
                    menuItem.CommandTarget = this;
                }
            }

        }

        internal ErrorCheckKindNET Kinds { get; private set; }


        internal void ChangeCell(ExcelRange range, ErrorCheckKindNET kinds)
        {
            Range = range;
            Kinds = kinds;
        }

        internal void OpenMenu()
        {
            TagButton.IsOpen = true;
        }

        protected override void DoOpen() { }
    }
}
