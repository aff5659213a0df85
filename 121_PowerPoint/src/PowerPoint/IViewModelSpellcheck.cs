/*
 * Declares the view model contract for spell checking: find the misspelled word at the cursor,
 * suggest replacements, replace it, outline misspelled regions, and signal changes.
 */
namespace PowerPoint
{
    using DocumentLibrary;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public interface IViewModelSpellcheck
    {
        event EventHandler SpellcheckChanged;

        PPTSpellCheckResult getMisspelledWordAtCurrentCursor();
        IList<string> getSuggestionsForWord(PPTSpellCheckResult result);
        void ReplaceResult(PPTSpellCheckResult result, string replaceString);
        IEnumerable<IEnumerable<Point>> SpellcheckResults(bool isNotes);
    }
}
