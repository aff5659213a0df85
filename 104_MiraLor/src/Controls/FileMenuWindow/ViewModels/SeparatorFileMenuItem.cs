/*
 * A divider entry with no title resource. It always reports itself as not allowed and, through its
 * base, as not selectable.
 */
using System.Linq;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class SeparatorFileMenuItem: NonSelectableFileMenuItem
    {
        #region Const

        private const string SeparatorAutomationId = "SeparatorItem";

        #endregion

        public SeparatorFileMenuItem():
            base("Separator", SeparatorAutomationId, null)
        {
        }

        // Override the property implementation from the base class
        public override bool IsAllowed { get; } = false;
    }
}
