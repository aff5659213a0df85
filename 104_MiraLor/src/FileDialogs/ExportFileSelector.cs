/*
 * Asks the user where to export the current document through a save dialog, then makes sure the
 * chosen name ends in the extension of the selected filter. Each call builds a new dialog. Its
 * filter list comes from the main window's export extensions, and its default name comes from the
 * open document's file name. The dialog reaches the base class's TryGetFileNameCore through the
 * FileDialog property.
 */
using Microsoft.Win32;
using QuareFen.Localization.Resources;
using System.IO;

namespace MiraLor.FileDialogs;

public class ExportFileSelector : FileSelectorBase
{
	private SaveFileDialog? saveFileDialog;
	protected override FileDialog FileDialog => saveFileDialog!;

	public bool TryGetFileName(out string? fileName)
	{
		InitializeExportFileDialog();

		if (TryGetFileNameCore(out fileName))
		{
			// FilterIndex counts from 1 and the extension list from 0, so the second filter maps
			// to index 1. An out-of-range index returns null, and appending null leaves the name
			// unchanged.
			var extensionFormat = FileSavers.IndexFileType.GetFileTypeByIndex(FileDialog.FilterIndex - 1, (EldaNix.Current.MainWindow as MSWindow)!.ExportExtensions);

			// The comparison ignores case, so "report.DOCX" is kept as is instead of becoming
			// "report.DOCX.docx".
			if (!string.Equals(Path.GetExtension(fileName), extensionFormat, System.StringComparison.OrdinalIgnoreCase))
			{
				fileName += extensionFormat;
			}

			return true;
		}

		return false;
	}

	public bool TryGetFileName(out string? fileName, out int selectedFilterIndex)
	{
		var result = TryGetFileName(out fileName);
		// Returns the dialog's 1-based FilterIndex, not the 0-based lookup index, and -1 when no
		// name was chosen.
		selectedFilterIndex = result ? FileDialog.FilterIndex : -1;
		return result;
	}

	private void InitializeExportFileDialog()
	{
		saveFileDialog = new SaveFileDialog()
		{
			Title = SharedStrings.Export
		};

		//initialize exporting file browser
		FileDialog.Filter = ExtensionsFilter((EldaNix.Current.MainWindow as MSWindow)!.ExportExtensions);

		if ((EldaNix.Current.MainWindow as MSWindow)!.DataContext is ViewModels.OfficeWindowViewModel officeViewModel)
		{
			// The extension is dropped because the selected filter's extension is added after the
			// dialog closes.
			saveFileDialog.FileName = Path.GetFileNameWithoutExtension(officeViewModel.Document.CurrentFile.FileName);
		}
	}
}
