/*
 * Backs the move-or-copy-sheet dialog. The constructor keeps only workbooks that report sheets and
 * puts a "new workbook" entry first, which it then selects. Selecting a workbook rebuilds the
 * worksheet list, and for a workbook with sheets adds an "at end" entry after its sheet names. It
 * also selects the first name, and SelectedWorksheetIndex maps that name back to a position.
 */
using Spreadsheet.Automation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.ComponentModel;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.ViewModels
{
	public class CopyMoveSheetDialogViewModel : INotifyPropertyChanged
	{
	 private List<SheetsWorkbookRotEntry> _workbookItems;
	 private List<string> _worksheetNames;
		private SheetsWorkbookRotEntry _selectedWorkbookItem;
		private string _selectedWorksheetName;
		private bool _createACopy;
		public event PropertyChangedEventHandler PropertyChanged;
		public CopyMoveSheetDialogViewModel(List<SheetsWorkbookRotEntry> workbookItems)
		{
			// Initialize workbook items collection, excluding workbooks with no worksheets
			_workbookItems = new List<SheetsWorkbookRotEntry>();
			foreach (var item in workbookItems)
			{
				// A workbook whose Sheets() is null also fails this test, because the null
				// comparison yields false.
				if (item.Workbook.Sheets()?.Count() > 0)
				{
					_workbookItems.Add(item);
				}
			}

			// Add "New Workbook" option at the beginning of the workbooks list
			_workbookItems.Insert(0, new SheetsWorkbookRotEntry("NewWorkbook", OfficeStrings.MoveOrCopyToNewDocumentItem, string.Empty, null));

			// Initialize empty worksheets collection
			WorksheetNames = new List<string>();

			// Select first workbook if any exist
			if (_workbookItems.Count > 0)
			{
				// The list is never empty here, because of the inserted entry. The setter runs
				// RefreshWorksheetNames, and the new-workbook entry has a null workbook, so the
				// worksheet list stays empty.
				SelectedWorkbookItem = _workbookItems[0];
			}
		}

		public List<SheetsWorkbookRotEntry> WorkbookItems
		{
			get
			{
				return _workbookItems;
			}
		}

		public SheetsWorkbookRotEntry SelectedWorkbookItem
		{
			get { return _selectedWorkbookItem; }
			// The worksheet names are rebuilt before the change is raised, so listeners already
			// see the new list.
			set
			{
				if (_selectedWorkbookItem != value)
				{
					_selectedWorkbookItem = value;

					// Refresh worksheets collection
					RefreshWorksheetNames();

					// Notify property changes
					RaisePropertyChanged(nameof(SelectedWorkbookItem));
					RaisePropertyChanged(nameof(SelectedWorkbookDisplayName));
				}
			}
		}

		public string SelectedWorkbookDisplayName
		{
			get
			{
				return _selectedWorkbookItem?.DocumentName ?? string.Empty;
			}
		}

		public List<string> WorksheetNames
		{
			get { return _worksheetNames; }
			private set
			{
				_worksheetNames = value ?? new List<string>();
				RaisePropertyChanged(nameof(WorksheetNames));
			}
		}

		public bool CreateACopy
		{
			get { return _createACopy; }
			set
			{
				if (_createACopy != value)
				{
					_createACopy = value;
					RaisePropertyChanged(nameof(CreateACopy));
				}
			}
		}

		public string SelectedWorksheetName
		{
			get { return _selectedWorksheetName; }
			set
			{
				if (_selectedWorksheetName != value)
				{
					_selectedWorksheetName = value;
					RaisePropertyChanged(nameof(SelectedWorksheetName));
				}
			}
		}

		/// <summary>
		/// Returns -1 when nothing is selected. The "at end" entry maps to the sheet count, for
		/// example 2 for sheets A and B.
		/// </summary>
		public int SelectedWorksheetIndex
		{
			get { return WorksheetNames.IndexOf(SelectedWorksheetName); }
		}

		public ISheetsWorkbook? SelectedWorkbook
		{
			get { return SelectedWorkbookItem?.Workbook; }
		}

		public string SelectedWorkbookStableId
		{
			get { return SelectedWorkbookItem?.StableId ?? string.Empty; }
		}

		private void RefreshWorksheetNames()
		{
			// A missing workbook or sheet list gives an empty list, so no "at end" entry is added.
			var worksheets = _selectedWorkbookItem?.Workbook?.Sheets()?.ToList() ?? new List<string>();

			if (worksheets.Count > 0)
			{
				worksheets.Add(OfficeStrings.MoveOrCopyAtEndItem);
			}

			WorksheetNames = worksheets;
			SelectedWorksheetName = WorksheetNames.Count > 0 ? WorksheetNames[0] : null;
		}

		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
