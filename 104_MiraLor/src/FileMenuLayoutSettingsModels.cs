/*
 * Supplies layout-menu item models: a mirror-margin print margin item that titles its left and
 * right margins as inside and outside, and a combo box item carrying an output color.
 */
using System.Printing;
using QuareFen.Localization.Resources;

// ReSharper disable InconsistentNaming

namespace MiraLor
{
    public class FileMenuPrintMirrorMarginItem : FileMenuPrintMarginItem
    {
        /// <summary>
        /// Returns a new mirror item, so a clone made through the base type stays a mirror item.
        /// </summary>
        protected override FileMenuPrintMarginItem GetCloneObject() => new FileMenuPrintMirrorMarginItem();

        public override string LeftMarginTitle { get; } =
            SharedStrings.miLayoutMenuMargin_Inside;

        public override string RightMarginTitle { get; } =
            SharedStrings.miLayoutMenuMargin_Outside;
    }

    public class OutputColorComboBoxItem : FileMenuComboBoxItem
    {
        public OutputColor Color;
    }
}
