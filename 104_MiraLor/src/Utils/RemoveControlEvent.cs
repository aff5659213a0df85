using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace MiraLor.Utils
{
    /// <summary>
    /// Detaches the handlers that a control's own template or code attached, so that a caller's handler is the only one.
    /// </summary>
    public static class RemoveControlEvent
    {
        private static readonly PropertyInfo EventHandlersStoreProperty =
            typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Removes every handler of the button's Click event.</summary>
        public static void RemoveClickEvent(ButtonBase button)
        {
            var store = EventHandlersStoreProperty.GetValue(button);
            var handlers = store?.GetType().GetMethod("GetRoutedEventHandlers").Invoke(store, new object[] { ButtonBase.ClickEvent })
                as RoutedEventHandlerInfo[];
            if (handlers == null)
            {
                return;
            }

            foreach (var handler in handlers)
            {
                button.RemoveHandler(ButtonBase.ClickEvent, handler.Handler);
            }
        }
    }
}
