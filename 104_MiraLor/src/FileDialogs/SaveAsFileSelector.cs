using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MiraLor.FileSavers;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.ViewModels;

namespace MiraLor.FileDialogs;

/// <summary>
/// Runs the system Save As dialog for the open document: the filter lists the application's save
/// extension keys (or only ForcedFilter's), the name is ForcedFileName or the document's, and the
/// folder is the one asked for, else the store's last one, else the document's own. The chosen
/// path is kept in the store.
/// </summary>
public class SaveAsFileSelector : FileSelectorBase
{
	private readonly FileDialogStore? store;
	private SaveFileDialog? saveFileDialog;

	public SaveAsFileSelector(FileDialogStore? store = null)
	{
		this.store = store;
	}

	public string? ForcedFileName { get; set; }

	/// <summary>Save extension keys the filter is limited to; empty means all the application's.</summary>
	public List<string> ForcedFilter { get; } = new();

	protected override FileDialog FileDialog => saveFileDialog!;

	public bool TryGetFileName(out string? fileName, out string? fileType, out string? selectedSaveExtension)
	{
		return TryGetFileName(null, null, out fileName, out fileType, out selectedSaveExtension);
	}

	/// <summary>
	/// fileType is the chosen extension (".docx"), selectedSaveExtension the key it came from
	/// ("*.docx"); a non-empty key is the entry preselected.
	/// </summary>
	public bool TryGetFileName(string? initialDirectory, string? key, out string? fileName, out string? fileType, out string? selectedSaveExtension)
	{
		var window = (OfficeWindowViewModel)EldaNix.Current.MainWindow.DataContext;
		List<string> keys = (ForcedFilter.Count > 0 ? ForcedFilter : window.SaveExtensions()).ToList();
		FileEntry? currentFile = window.Document?.CurrentFile;
		string? name = string.IsNullOrWhiteSpace(ForcedFileName) ? currentFile?.FileName : ForcedFileName;

		saveFileDialog = new SaveFileDialog
		{
			Filter = ExtensionsFilter(keys),
			FileName = Path.GetFileNameWithoutExtension(name ?? string.Empty),
			InitialDirectory = GetInitialDirectory(initialDirectory, currentFile),
		};
		int keyIndex = string.IsNullOrEmpty(key) ? -1 : keys.IndexOf(key!);
		saveFileDialog.FilterIndex = (keyIndex >= 0 ? keyIndex : IndexFileType.GetIndexByFileType(Path.GetExtension(name ?? string.Empty), keys)) + 1;

		if (TryGetFileNameCore(out fileName))
		{
			int index = saveFileDialog.FilterIndex - 1;
			fileType = IndexFileType.GetFileTypeByIndex(index, keys);
			selectedSaveExtension = index >= 0 && index < keys.Count ? keys[index] : null;
			if (store != null)
			{
				store.LastUsedFilePath = fileName;
			}

			return true;
		}

		fileType = null;
		selectedSaveExtension = null;
		return false;
	}

	private string GetInitialDirectory(string? initialDirectory, FileEntry? currentFile)
	{
		if (Directory.Exists(initialDirectory))
		{
			return initialDirectory!;
		}

		string? lastUsed = store?.LastUsedFilePath;
		if (!string.IsNullOrEmpty(lastUsed))
		{
			return Directory.Exists(lastUsed) ? lastUsed! : Path.GetDirectoryName(lastUsed);
		}

		if (currentFile?.FileKey is LocalFileKey localFileKey && !string.IsNullOrEmpty(localFileKey.FilePath))
		{
			return Path.GetDirectoryName(localFileKey.FilePath);
		}

		return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
	}
}
