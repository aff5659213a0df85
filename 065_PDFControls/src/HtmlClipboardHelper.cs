using PDF.Controls.Editing;
using System;
using System.Linq;
using System.Text;
using System.Windows;

namespace PDF.Controls {
	/// <summary>
	/// Provides utility methods for working with HTML data in the clipboard.
	/// </summary>
	public static class HtmlClipboardHelper {
		/// <summary>
		/// Extracts the HTML content from the provided clipboard data string.
		/// </summary>
		/// <param name="htmlDataString">The string containing the clipboard data of a HTML.</param>
		/// <returns>Returns a string containing the extracted HTML</returns>
		public static string ExtractHtmlFromClipboardData(string htmlDataString) {
			// If the StartHTML header is missing, return null
			int startHeaderIndex = htmlDataString.IndexOf("StartHTML:");
			if (startHeaderIndex < 0)
				return null;

			// Read the start offset of the HTML
			startHeaderIndex = GetIntAt(htmlDataString, startHeaderIndex + "StartHTML:".Length);
			// Offsets in the CF_HTML header count UTF-8 bytes of this string, so a start past
			// its end means the header is unusable.
			byte[] htmlBytes = Encoding.UTF8.GetBytes(htmlDataString);
			if (startHeaderIndex < 0 || startHeaderIndex > htmlBytes.Length)
				return null;

			int endHeaderIndex = htmlDataString.IndexOf("EndHTML:");
			if (endHeaderIndex < 0)
				return null;

			// An EndHTML smaller than StartHTML gives a negative length and makes GetString throw.
			endHeaderIndex = GetIntAt(htmlDataString, endHeaderIndex + "EndHTML:".Length);

			// Clamp the end offset to the length of the string
			if (endHeaderIndex > htmlBytes.Length)
				endHeaderIndex = htmlBytes.Length;

			// Take the HTML between the start and end offsets
			return Encoding.UTF8.GetString(htmlBytes, startHeaderIndex, endHeaderIndex - startHeaderIndex);
		}

		public static void Paste(TextBlockEditor textEditor, bool isReadOnly) {
			// Retrieve HTML data from the clipboard
			string html = null;
			// Clipboard access can fail while another process holds it; a failure is treated as no
			// HTML.
			try {
				html = Clipboard.GetText(TextDataFormat.Html);
			} catch { }

			// Retrieve plain text from the clipboard
			string plainText = null;
			try {
				plainText = Clipboard.GetText();
			} catch { }

			// With no editor nothing is pasted and no sound plays.
			if (textEditor != null) {
				// Play a system sound if no text/html is available, or if in readonly mode
				if (isReadOnly || (html == null && plainText == null)) {
					System.Media.SystemSounds.Asterisk.Play();
					return;
				}

				// Attempt to paste HTML data if available
				try {
					// When HTML is present but its header cannot be parsed, nothing is pasted and
					// plain text is not used as a fallback.
					if (!string.IsNullOrEmpty(html)) {
						html = ExtractHtmlFromClipboardData(html);

						// Paste the HTML data
						if (html != null) {
							textEditor.ReplaceSelectionHtml(html, plainText);
							
						}
					}
					else if (!string.IsNullOrEmpty(plainText)) {
						// Paste plain text data if no HTML data is available
						textEditor.ReplaceSelection(plainText);
					}
					else {
						// Play a system sound if no text is available
						System.Media.SystemSounds.Asterisk.Play();
					}
				} catch (Exception) {
					// Play a system sound if an exception occurs during paste
					System.Media.SystemSounds.Asterisk.Play();
					// The sound only signals the failure; the exception still reaches the caller.
					throw;
				}
			}
		}

		/// <summary>
		/// Reads the digits from startIndex up to the next carriage return, so
		/// "StartHTML:00000097\r\n" yields 97. A header line without "\r" gives a negative length
		/// and throws.
		/// </summary>
		private static int GetIntAt(string str, int startIndex) {
			int endIndex = str.IndexOf("\r", startIndex);
			return int.Parse(str.Substring(startIndex, endIndex - startIndex));
		}
	}
}
