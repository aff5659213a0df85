/*
 * Snapshot of an editor's text split at the selection into before, inside and after parts. Text()
 * rejoins them, so TextBefore.Length is the caret's string offset, and two snapshots can be diffed
 * part by part.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        public class SelectionTracker
        {
            public String TextBefore;
            public String TextInside;
            public String TextAfter;

            public SelectionTracker(RichTextBox rtb)
            {
                TextBefore = new TextRange(rtb.Document.ContentStart, rtb.Selection.Start).Text;
                TextInside = rtb.Selection.Text;

                if (rtb.Document.Blocks.LastBlock != null)
                {
                    // An empty document has no last block, so the tail is empty.
                    TextAfter = new TextRange(rtb.Selection.End, rtb.Document.Blocks.LastBlock.ContentEnd).Text;
                }
                else
                {
                    TextAfter = String.Empty;
                }
            }

            public SelectionTracker(String text)
            {
                // Whole text before the caret: the caret sits at the end with nothing selected.
                TextBefore = text;
                TextInside = String.Empty;
                TextAfter = String.Empty;
            }

            public SelectionTracker(SelectionTracker rtb)
            {
                TextBefore = rtb.TextBefore;
                TextInside = rtb.TextInside;
                TextAfter = rtb.TextAfter;
            }

            public String Text()
            {
                return (TextBefore + TextInside + TextAfter);
            }
        }

    }
}
