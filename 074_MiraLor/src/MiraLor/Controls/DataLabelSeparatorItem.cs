/*
 * Pairs the caption shown for a data-label separator choice with the internal separator text it
 * stands for.
 */
namespace MiraLor.Controls
{
    public class DataLabelSeparatorItem
    {
        public string DisplayText { get; set; }
        internal string Text { get; set; }

        public DataLabelSeparatorItem(string displayText, string text)
        {
            DisplayText = displayText;
            Text = text;
        }
    }
}
