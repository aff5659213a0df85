using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;

namespace WordApp.Utils.Behaviors
{
    /// <summary>
    /// Behavior on a plain WPF MenuItem that closes a RadRibbonSplitButton's drop-down when
    /// clicked. The base class locates the button and supplies AttachedFunction, while this
    /// subclass wires Click and sets IsOpen.
    /// </summary>
    public class CloseRadRibbonSplitButtonBehavior : CloseBehaviorFromContextMenuBase<MenuItem, RadRibbonSplitButton>
    {
        protected override void AttachToItem()
        {
            base.AssociatedObject.Click += AttachedFunction;
        }

        protected override void DetachFromItem()
        {
            base.AssociatedObject.Click -= AttachedFunction;
        }

        /// <summary>
        /// The button is cast to RadSplitButton, and that base type's IsOpen is set to false to
        /// collapse the drop-down.
        /// </summary>
        protected override void Close(RadRibbonSplitButton itemToClose)
        {
            ((RadSplitButton)itemToClose).IsOpen = false;
        }
    }
}
