/*
 * Shows a save dialog with the given name, extension and filter, and returns the chosen path, or
 * null unless the dialog is confirmed.
 */
using Microsoft.Win32;

namespace MiraLor.FileDialogs
{
	public class SaveFilePicker : ISaveFilePicker
	{
		public string PickSavePath(string suggestedFileName, string defaultExtension, string filter)
		{
			SaveFileDialog dlg = new SaveFileDialog
			{
				FileName = suggestedFileName,
				DefaultExt = defaultExtension,
				Filter = filter,
			};

			bool? result = dlg.ShowDialog();
			return result != true ? null : dlg.FileName;
		}
	}
}
