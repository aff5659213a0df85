using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace MiraLor.ResourceManagement.ControlEnhancers
{
    /// <summary>
    /// Adds a command's keyboard shortcut to a tooltip title, for example "Redo (Ctrl+Y)".
    /// </summary>
    public static class TooltipEnhancersHelper
    {
        /// <summary>
        /// A gesture with no display text leaves the title as it is.
        /// </summary>
        public static string GetTooltipTitleForGesture(string title, KeyGesture gesture)
        {
            string shortcut = gesture?.GetDisplayStringForCulture(CultureInfo.CurrentUICulture);
            return string.IsNullOrEmpty(shortcut) ? title : $"{title} ({shortcut})";
        }

        /// <summary>
        /// The title with the shortcut of the first key binding among a control's input bindings; none
        /// leaves the title as it is.
        /// </summary>
        public static string GenerateTooltipTitle(string title, InputBindingCollection inputBindings)
        {
            KeyGesture gesture = inputBindings?.OfType<KeyBinding>().Select(binding => binding.Gesture).OfType<KeyGesture>().FirstOrDefault();
            return GetTooltipTitleForGesture(title, gesture);
        }
    }
}
