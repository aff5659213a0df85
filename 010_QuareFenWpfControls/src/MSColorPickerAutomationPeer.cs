/*
 * An automation peer for the color picker that reports its owner's runtime type name as the
 * automation class name.
 */
using System.Windows.Automation.Peers;

namespace QuareFen.Wpf.Controls
{
    class MSColorPickerAutomationPeer : FrameworkElementAutomationPeer
    {
        public MSColorPickerAutomationPeer(MSColorPicker owner)
            : base(owner) { }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }
    }
}
