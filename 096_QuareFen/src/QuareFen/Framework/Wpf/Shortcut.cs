using System.Windows.Input;

namespace QuareFen.Framework.Wpf
{
    /// <summary>
    /// A key with its modifiers, declared as an application resource (ShowMailLayoutShortcut1 …) and
    /// matched against a view's key presses. Two shortcuts with the same key and modifiers are equal.
    /// The string form is the modifiers' and the key's names joined by "+", as "Ctrl+D1".
    /// </summary>
    public class Shortcut
    {
        public Key Key { get; set; }

        public ModifierKeys Modifiers { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Shortcut other && other.Key == Key && other.Modifiers == Modifiers;
        }

        public override int GetHashCode()
        {
            return ((int)Key << 4) ^ (int)Modifiers;
        }

        public override string ToString()
        {
            if (Modifiers == ModifierKeys.None)
            {
                return Key.ToString();
            }

            return new ModifierKeysConverter().ConvertToInvariantString(Modifiers) + "+" + Key;
        }
    }
}
