/*
 * Turns the key bindings in a collection into shortcut display strings, formatted for the current
 * UI culture; bindings whose gesture is not a KeyGesture add nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Documents;
using System.Windows.Input;

namespace MiraLor.ResourceManagement
{
    class InputGesturesHelper
    {
        internal static List<string> InputGesturesToShortcutTexts(InputBindingCollection inputBindings)
        {
            List<string> result = new List<string>();
            // A null collection yields an empty list instead of failing.
            if (inputBindings != null)
            {
                foreach (InputBinding inputBinding in inputBindings)
                {
                    KeyGesture keyGesture = inputBinding.Gesture as KeyGesture;
                    if (keyGesture != null)
                    {
                        string shortcutText = keyGesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture);
                        result.Add(shortcutText);
                    }
                }
            }

            return result;
        }
    }
}
