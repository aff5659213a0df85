/*
 * Plain copy of CEF context-menu data that ContextMenuHandler hands to the custom menu. X and Y
 * are CEF's click coordinates, and EditState keeps CEF's edit flags as they were.
 */
using System.Collections.Generic;
using CefSharp;

namespace OfficeSuite.Mail.Cef;

public class ContextMenuParams
{
	public bool IsEditable { get; set; }

	public bool IsImage { get; set; }

	public string ImageUrl { get; set; }

	public string SelectionText { get; set; }

	public string MisspelledWord { get; set; }

	public IEnumerable<string> DictionarySuggestions { get; set; }

	public ContextMenuEditState EditState { get; set; }

	public string LinkAddress { get; set; }

	public string UnfilteredLinkAddress { get; set; }

	public int X { get; set; }

	public int Y { get; set; }
}
