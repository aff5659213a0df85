/*
 * An immutable row of the special-characters list, fixed at construction. Text is what gets
 * inserted, while DisplayText is only shown and can be empty. Name is the localized label and
 * ShortcutText a hint. InsertionKind selects how the character is inserted. InsertSymbolViewModel
 * builds every item.
 */
namespace MiraLor
{
    public class SpecialCharacterItem
    {
        public SpecialCharacterItem(string text,
                                    string displayText,
                                    string name,
                                    string shortcutText,
                                    SpecialCharacterInsertionKind insertionKind)
        {
            Text = text;
            DisplayText = displayText;
            Name = name;
            ShortcutText = shortcutText;
            InsertionKind = insertionKind;
        }

        public string Text { get; }

        public string DisplayText { get; }

        public string Name { get; }

        public string ShortcutText { get; }

        public SpecialCharacterInsertionKind InsertionKind { get; }
    }
}
