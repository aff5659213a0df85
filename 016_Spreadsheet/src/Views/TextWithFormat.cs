/*
 * Holds cell text as a list of runs, each with an optional font, plus an optional paragraph-wide
 * font. Create slices plain text by run start positions; Length and Text are recomputed from the
 * runs on every read.
 */
using ExcelLibInterop;
using System.Collections.Generic;
using System.Linq;

namespace Spreadsheet.Views
{
    public class TextWithFormat
    {
        public Font ParagraphFont;
        public List<FormattedTextRun> Runs { get; set; }

        public int Length
        {
            get
            {
                int cnt = 0;
                foreach (var run in Runs)
                    cnt += run.Text.Length;
                return cnt;
            }
        }

        public string Text
        {
            get
            {
                string text = string.Empty;
                foreach (var run in Runs)
                    text += run.Text;
                return text;
            }
        }

        internal static TextWithFormat Create(string formulaText, List<FontRun> runs)
        {
            TextWithFormat text = new TextWithFormat();
            text.Runs = new List<FormattedTextRun>();
            if (runs != null && runs.Count > 0)
            {
                // With no text, or a first run at a negative position, that run sets the paragraph
                // font and is removed from the caller's list.
                if (string.IsNullOrEmpty(formulaText) || runs[0].Pos < 0)
                {
                    text.ParagraphFont = runs[0].Font;
                    runs.RemoveAt(0);
                }
            }
            if (runs != null && runs.Count > 0 && !string.IsNullOrEmpty(formulaText))
            {
                // Text before the first run is unformatted. Example: "abcdef" with runs at 2 and 4
                // yields "ab", "cd" and "ef"; runs starting at or past the end add nothing.
                if (runs[0].Pos > 0)
                    text.Runs.Add(new FormattedTextRun { Format = null, Text = formulaText.Substring(0, System.Math.Min(formulaText.Length, runs[0].Pos)) });
                for (int i = 0; i < runs.Count; i++)
                    if (formulaText.Length > runs[i].Pos)
                        if (i == runs.Count - 1)
                            text.Runs.Add(new FormattedTextRun { Format = runs[i].Font, Text = formulaText.Substring(runs[i].Pos) });
                        else
                            text.Runs.Add(new FormattedTextRun { Format = runs[i].Font, Text = formulaText.Substring(runs[i].Pos, System.Math.Min(formulaText.Length, runs[i + 1].Pos) - runs[i].Pos) });
            }
            else
                text.Runs.Add(new FormattedTextRun { Format = null, Text = formulaText ?? string.Empty });
            return text;
        }
    }
}
