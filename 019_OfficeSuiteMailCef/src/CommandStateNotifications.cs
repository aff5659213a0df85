/*
 * Receives editor command state from the JavaScript side and passes it to .NET listeners. Notify
 * takes a JSON string and deserializes it into the private CommandStates mapping. It then copies
 * the values into a CommandsStateEventArgs and raises CommandsStateChanged. Along the way, color
 * strings become WPF colors, and the HTML font list is cut down to its first family. No state is
 * kept between calls, so each notification stands on its own.
 */
using Newtonsoft.Json;
using OfficeSuite.Cef;
using System;

namespace OfficeSuite.Mail.Cef;

public class CommandStateNotifications
{
	public event EventHandler<CommandsStateEventArgs> CommandsStateChanged;

	[JavascriptMappedMethod("Beware!!! Renaming this method will break javascript binding")]
	public void Notify(string commandStatesJson)
	{
		// JSON fields are matched to the CommandStates properties by name, and a field missing
		// from the JSON leaves its default (false, 0 or null).
		CommandStates commandStates = JsonConvert.DeserializeObject<CommandStates>(commandStatesJson);

		// An empty or null color becomes Transparent; otherwise WPF's ColorConverter parses it, so
		// "#FF0000" gives opaque red. A string the converter can't parse makes it throw, and
		// Notify then raises no event.
		CommandsStateEventArgs notifications = new CommandsStateEventArgs
		{
			Bold = commandStates.Bold,
			Italic = commandStates.Italic,
			Underline = commandStates.Underline,
			Strikethrough = commandStates.Strikethrough,
			OrderedList = commandStates.OrderedList,
			UnorderedList = commandStates.UnorderedList,
			JustifyCenter = commandStates.JustifyCenter,
			JustifyFull = commandStates.JustifyFull,
			JustifyLeft = commandStates.JustifyLeft,
			JustifyRight = commandStates.JustifyRight,
			FontSize = commandStates.FontSize,
			FontName = CleanFontName(commandStates.FontName),
			ForeColor = !string.IsNullOrEmpty(commandStates.ForeColor) ? ((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(commandStates.ForeColor)) : System.Windows.Media.Colors.Transparent,
			HighlightColor = !string.IsNullOrEmpty(commandStates.BackColor) ? ((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(commandStates.BackColor)) : System.Windows.Media.Colors.Transparent,
			CanUndo = commandStates.CanUndo,
			CanRedo = commandStates.CanRedo,
			IsRtl = commandStates.IsRtl,
			HasSelection = commandStates.HasSelection,
			IsInCodeView = commandStates.IsInCodeView
		};

		// Raised on whichever thread calls Notify; with no subscribers nothing happens.
		CommandsStateChanged?.Invoke(this, notifications);
	}

	private string CleanFontName(string htmlFontName)
	{
		// Example: "\"Segoe UI\", Arial" becomes "Segoe UI". A null name is returned as is.
		string result = htmlFontName;

		if (htmlFontName == null)
		{
			return null;
		}

		// Only the text before the first comma is kept, so later fallback families are dropped.
		if (htmlFontName.Contains(','))
		{
			result = htmlFontName.Substring(0, htmlFontName.IndexOf(','));
		}

		// Trim removes double quotes at the two ends only; spaces and single quotes are left in
		// place.
		return result.Trim('\"');
	}

	/// <summary>
	/// This is just a mapping of the serialized object, extra values will simply produce a warning
	/// Insures faster performance then if we were using ExpandoObjects.
	/// </summary>
	private class CommandStates
	{
		public bool Bold { get; set; }

		public string FontName { get; set; }

		public bool Italic { get; set; }

		public bool Strikethrough { get; set; }

		public bool Underline { get; set; }

		public bool OrderedList { get; set; }

		public bool UnorderedList { get; set; }

		public bool JustifyCenter { get; set; }

		public bool JustifyFull { get; set; }

		public bool JustifyLeft { get; set; }

		public bool JustifyRight { get; set; }

		/// <summary>
		/// Kept as a float and copied unchanged into the event args.
		/// </summary>
		public float FontSize { get; set; }

		public string ForeColor { get; set; }

		/// <summary>
		/// Copied into CommandsStateEventArgs.HighlightColor after color conversion.
		/// </summary>
		public string BackColor { get; set; }

		public bool CanUndo { get; set; }

		public bool CanRedo { get; set; }

		public bool IsRtl { get; set; }

		public bool HasSelection { get; set; }

		public bool IsInCodeView { get; set; }
	}
}
