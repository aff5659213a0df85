/*
 * Settable bundle of formatting values: bold/italic/underline/strikethrough flags, list and
 * alignment flags, font size and name, and text and highlight colors as WPF Color values.
 */
using System.Windows.Media;

namespace OfficeSuite.Mail.Cef;

public class EditorStyle
{
	public bool Bold { get; set; }

	public bool Italic { get; set; }

	public bool Underline { get; set; }

	public bool Strikethrough { get; set; }

	public bool OrderedList { get; set; }

	public bool UnorderedList { get; set; }

	public bool AlignCenter { get; set; }

	public bool Justify { get; set; }

	public bool AlignLeft { get; set; }

	public bool AlignRight { get; set; }

	public float FontSize { get; set; }

	public string FontName { get; set; }

	public System.Windows.Media.Color ForeColor { get; set; }

	public System.Windows.Media.Color HighlightColor { get; set; }
}
