using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using MiraLor.FileSavers;

namespace MiraLor.FileDialogs;

/// <summary>
/// Base of the selectors that run a system file dialog: the subclass makes the dialog, this shows
/// it and builds filters from save extension keys.
/// </summary>
public abstract class FileSelectorBase
{
	protected abstract FileDialog FileDialog { get; }

	/// <summary>
	/// Shows the dialog; false with a null name when it is cancelled.
	/// </summary>
	protected bool TryGetFileNameCore(out string? fileName)
	{
		if (FileDialog.ShowDialog() == true)
		{
			fileName = FileDialog.FileName;
			return true;
		}

		fileName = null;
		return false;
	}

	/// <summary>
	/// One filter entry a key, in the keys' order (so FilterIndex - 1 indexes the keys): "*.docx"
	/// gives "DOCX (*.docx)|*.docx".
	/// </summary>
	protected static string ExtensionsFilter(IEnumerable<string> extensionKeys)
	{
		return string.Join("|", IndexFileType.GetSupportedFormats(extensionKeys)
			.Select(extension => $"{extension.TrimStart('.').ToUpperInvariant()} (*{extension})|*{extension}"));
	}
}
