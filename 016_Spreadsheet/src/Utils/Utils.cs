/*
 * Declares a notifier delegate taking PropertyChangedEventArgs and a four-value KeyDirection enum
 * whose default is Down.
 */
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars;
using System.ComponentModel;

namespace Spreadsheet.Utils
{
	public delegate void ExcelSharedSettingsNotifier(object sender, PropertyChangedEventArgs args);

	public enum KeyDirection { Down, Right, Up, Left };
}
