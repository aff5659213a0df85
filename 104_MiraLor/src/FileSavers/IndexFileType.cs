using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Localization;

namespace MiraLor.FileSavers;

internal static class IndexFileType
{
	/// <summary>
	/// Returns null when the index is outside the list. The index is zero-based, so callers pass
	/// the dialog's FilterIndex minus 1.
	/// </summary>
	internal static string? GetFileTypeByIndex(int idx, IEnumerable<string> extensions)
	{
		string? result = null;
		if (idx >= 0 && idx < extensions.Count())
		{
			result = GetSupportedFormats(extensions).ElementAt(idx);
		}
		return result;
	}

	/// <summary>
	/// An unknown file type falls back to the first filter, index 0. The match ignores case.
	/// </summary>
	internal static int GetIndexByFileType(string fileType, IEnumerable<string> extensions)
	{
		int index = GetSupportedFormats(extensions).ToList().IndexOf(fileType.ToLower());
		return index < 0 ? 0 : index;
	}

	/// <summary>
	/// Reads each key's localized value (a key that no string table holds is its own value, as
	/// "*.docx"; "SaveFileDialogFilterPDF" is "PDF files|*.pdf"), keeps the text after its first '*'
	/// and lowercases it, so "*.DOCX" becomes ".docx". A value without '*' is kept whole.
	/// </summary>
	internal static IEnumerable<string> GetSupportedFormats(IEnumerable<string> extensionKeys)
	{
		return extensionKeys.Select(s => s.Localize()).Select(s => s.Substring(s.IndexOf('*') + 1).ToLower());
	}
}
