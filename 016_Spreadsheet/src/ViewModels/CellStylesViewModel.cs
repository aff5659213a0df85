/*
 * Drives a cell style gallery: CellStylesViewModel builds a fixed list of built-in styles under
 * localized group headers, puts the document's custom gallery styles in front of them, and keeps
 * the highlighted item matched to the active cell. Initialize subscribes to global control events
 * and Shutdown removes the same handlers. On a selection change, custom styles are re-read when
 * the library's style revision has moved, then the active cell's built-in id or custom name is
 * matched against the list. Choosing an item runs ApplyCellStyleCommand, which applies the style
 * through ExcelLib. After a document loads, the model offers to restore damaged built-in styles
 * once the document can be modified.
 */
using ExcelLibInterop;
using MiraLor;
using MiraLor.Commands;
using QuareFen.Wpf.Utils;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Spreadsheet.ViewModels;

/// <summary>
/// One gallery entry, which is a built-in style when CustomName is null and otherwise a custom
/// style identified by its name and 1-based position in the custom list.
/// </summary>
public class CellStyleItemData : INotifyPropertyChanged
{
	public BuiltInStyle StyleId { get; internal set; }

	public string CustomName { get; internal set; }

	public int CustomPosition { get; internal set; }

	/// <summary>
	/// Built-in ids have percentage suffixes spelled out and remaining underscores removed, so
	/// Accent_1_20 becomes "Accent_1Percent20", then CellStyleAccent1Percent20Item; custom entries
	/// use their position, e.g. CellStyleCustom3Item.
	/// </summary>
	public string AutomationId
	{
		get
		{
			if (CustomName == null)
			{
				return "CellStyle" + StyleId.ToString().Replace("_20", "Percent20").Replace("_40", "Percent40")
					.Replace("_60", "Percent60")
					.Replace("_", "") + "Item";
			}
			return $"CellStyleCustom{CustomPosition}Item";
		}
	}

	/// <summary>
	/// Cached preview, null until Image is first read.
	/// </summary>
	private ImageSource img;

	public ImageSource Image
	{
		get
		{
			// The first read returns an empty placeholder and queues the render; the callback
			// replaces img and raises Image so bindings pick up the finished preview.
			if (img == null)
			{
				img = new DrawingImage();
				// Custom previews render at Background priority, below built-in ones at Normal.
				Application.Current.Dispatcher.BeginInvoke(CustomName != null ? DispatcherPriority.Background : DispatcherPriority.Normal, (Action)delegate
				{
					// The preview size is fixed at 92 by 20, both DPI arguments take the current
					// DPI, and the main window's right-to-left flow is passed to the library.
					Size size = new Size(92.0, 20.0);
					int currentDPI = UIHelper.GetCurrentDPI();
					Window mainWindow = Application.Current.MainWindow;
					bool forRightToLeft = mainWindow != null && mainWindow.FlowDirection == FlowDirection.RightToLeft;
					img = ((CustomName != null) ? ExcelLib.GetPreviewForCustomCellStyle(size, CustomName, currentDPI, currentDPI, forRightToLeft) : ExcelLib.GetPreviewForBuiltinCellStyle(size, StyleId, currentDPI, currentDPI, forRightToLeft));
					RaisePropertyChanged("Image");
				});
			}
			return img;
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string property_name)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
	}
}

/// <summary>
/// Pairs an entry with the localized group header it is shown under.
/// </summary>
public class MetaCellStyleItemData
{
	public CellStyleItemData CellStyleData { get; set; }

	public string Group { get; }

	public MetaCellStyleItemData(CellStyleItemData data, string group)
	{
		CellStyleData = data;
		Group = group;
	}
}

public class CellStylesViewModel : INotifyPropertyChanged
{
	/// <summary>
	/// The list instance is replaced on every rebuild, so bindings learn of changes only through
	/// the Items notification.
	/// </summary>
	public List<MetaCellStyleItemData> Items => items;

	private List<MetaCellStyleItemData> items = new List<MetaCellStyleItemData>();

	/// <summary>
	/// Names last read from the library; null forces the next RefreshCustomStyles to rebuild items.
	/// </summary>
	private List<string> custom_names;

	/// <summary>
	/// Library style revision at which custom_names was last checked.
	/// </summary>
	private uint custom_names_revision;

	/// <summary>
	/// Built-in list from the last BuildItems, reused as the tail of items whenever custom styles
	/// change.
	/// </summary>
	private List<MetaCellStyleItemData> builtin_items = new List<MetaCellStyleItemData>();

	/// <summary>
	/// Revision recorded by BuildItems; an undo or redo that moves the revision away from it
	/// triggers a rebuild.
	/// </summary>
	private uint builtin_items_revision;

	private MetaCellStyleItemData selected_item;

	/// <summary>
	/// Set on document load and cleared once the restore question has been asked or dropped.
	/// </summary>
	private bool restoreOfferPending;

	public MetaCellStyleItemData SelectedItem
	{
		get
		{
			return selected_item;
		}
		// Null and the current item are ignored. The command stores the value only if the style
		// can change, and the deferred notification makes the view re-read selected_item, so a
		// refused apply puts the highlight back.
		set
		{
			if (value != null && value != selected_item)
			{
				ApplyCellStyleCommand.Execute(value);
				Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					RaisePropertyChanged("SelectedItem");
				});
			}
		}
	}

	private ICommand __applyCellStyleCommand;

	public ICommand ApplyCellStyleCommand
	{
		get
		{
			// Created on first read and wrapped by the edit command factory; later reads return
			// the same instance.
			return __applyCellStyleCommand ?? (__applyCellStyleCommand = ViewModelsFactory.EditCommandFactory().Create(new DelegateCommand(DoApplyCellStyle)));
		}
	}

	[EditCommand(Name = "ApplyCellStyleCommand", Factory = "ViewModelsFactory.EditCommandFactory()")]
	private void DoApplyCellStyle(object arg)
	{
		MetaCellStyleItemData metaCellStyleItemData = arg as MetaCellStyleItemData;
		if (metaCellStyleItemData != null && CanChangeCellStyle)
		{
			selected_item = metaCellStyleItemData;
			if (metaCellStyleItemData.CellStyleData.CustomName != null)
			{
				ExcelLib.ApplyCustomCellStyle(metaCellStyleItemData.CellStyleData.CustomName);
			}
			else
			{
				ExcelLib.ApplyCellStyle(metaCellStyleItemData.CellStyleData.StyleId);
			}
		}
	}

	/// <summary>
	/// False during a long document operation or while the formula box is being edited; otherwise
	/// true when the library allows applying a style or BeginEditGate reports restricted editing.
	/// </summary>
	public bool CanChangeCellStyle
	{
		get
		{
			if (!ViewModelsFactory.DocumentViewModel.IsInLongOperation && (ExcelLib.CanApplyCellStyle() || BeginEditGate.IsEditingRestricted))
			{
				return !ViewModelsFactory.FormulaBoxViewModel.BoxIsBeingEdited;
			}
			return false;
		}
	}

	/// <summary>
	/// Drops all lists and forces the next refresh to re-read custom names; builtin_items stays
	/// empty until BuildItems runs again, so a refresh before then lists custom styles only.
	/// </summary>
	public void Reset()
	{
		items = new List<MetaCellStyleItemData>();
		builtin_items = new List<MetaCellStyleItemData>();
		custom_names = null;
		RaisePropertyChanged("Items");
	}

	/// <summary>
	/// Two checks limit work: names are fetched only when unknown or the revision differs, and
	/// items are rebuilt only when the fetched names differ in content or order. Example: the
	/// revision moves from 5 to 6 but the names are still [A, B]; only the revision is stored and
	/// Items is not raised.
	/// </summary>
	private void RefreshCustomStyles()
	{
		uint cellStylesRevision = ExcelLib.GetCellStylesRevision();
		if (custom_names == null || cellStylesRevision != custom_names_revision)
		{
			custom_names_revision = cellStylesRevision;
			List<string> galleryCustomStyleNames = ExcelLib.GetGalleryCustomStyleNames();
			if (custom_names == null || !galleryCustomStyleNames.SequenceEqual(custom_names))
			{
				custom_names = galleryCustomStyleNames;
				List<MetaCellStyleItemData> list = new List<MetaCellStyleItemData>();
				// Custom entries come first, numbered from 1 in library order.
				for (int i = 0; i < galleryCustomStyleNames.Count; i++)
				{
					list.Add(new MetaCellStyleItemData(new CellStyleItemData
					{
						CustomName = galleryCustomStyleNames[i],
						CustomPosition = i + 1
					}, OfficeStrings.SheetsCellStyleCustomGroup));
				}
				// Built-in entries whose name a custom style has taken are left out of the
				// combined list.
				list.AddRange(builtin_items.Where((MetaCellStyleItemData arg) => !ExcelLib.IsBuiltinStyleNameTaken(arg.CellStyleData.StyleId)));
				items = list;
				RaisePropertyChanged("Items");
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Shutdown removes exactly these subscriptions. SelectionChanged and SelectionDidChange share
	/// one handler, so either event re-matches the selection.
	/// </summary>
	internal void Initialize()
	{
		GlobalControlEvents.DocumentLoaded += GlobalControlEvents_DocumentLoaded;
		GlobalControlEvents.SelectionDidChange += GlobalControlEvents_SelectionDidChange;
		GlobalControlEvents.SelectionChanged += GlobalControlEvents_SelectionDidChange;
		GlobalControlEvents.ActiveSheetChanged += GlobalControlEvents_ActiveSheetChanged;
		GlobalControlEvents.ObjectSelected += GlobalControlEvents_ObjectSelected;
		GlobalControlEvents.RequestCellEditing += GlobalControlEvents_RequestCellEditing;
		GlobalControlEvents.FinishedCellEditing += GlobalControlEvents_FinishedCellEditing;
		GlobalControlEvents.FormulaBoxEditingStarted += GlobalControlEvents_FormulaBoxEditingStarted;
		GlobalControlEvents.LongOperationEnded += GlobalControlEvents_LongOperationEnded;
		GlobalControlEvents.UndoRedoFinished += GlobalControlEvents_UndoRedoFinished;
	}

	internal void Shutdown()
	{
		GlobalControlEvents.DocumentLoaded -= GlobalControlEvents_DocumentLoaded;
		GlobalControlEvents.SelectionDidChange -= GlobalControlEvents_SelectionDidChange;
		GlobalControlEvents.SelectionChanged -= GlobalControlEvents_SelectionDidChange;
		GlobalControlEvents.ActiveSheetChanged -= GlobalControlEvents_ActiveSheetChanged;
		GlobalControlEvents.ObjectSelected -= GlobalControlEvents_ObjectSelected;
		GlobalControlEvents.RequestCellEditing -= GlobalControlEvents_RequestCellEditing;
		GlobalControlEvents.FinishedCellEditing -= GlobalControlEvents_FinishedCellEditing;
		GlobalControlEvents.FormulaBoxEditingStarted -= GlobalControlEvents_FormulaBoxEditingStarted;
		GlobalControlEvents.LongOperationEnded -= GlobalControlEvents_LongOperationEnded;
		GlobalControlEvents.UndoRedoFinished -= GlobalControlEvents_UndoRedoFinished;
	}

	/// <summary>
	/// Rebuilds only when the undo or redo changed the style revision recorded by BuildItems, then
	/// re-matches the active cell.
	/// </summary>
	private void GlobalControlEvents_UndoRedoFinished(object sender, UndoRedoEventArgs args)
	{
		if (ExcelLib.GetCellStylesRevision() != builtin_items_revision)
		{
			BuildItems();
			GlobalControlEvents_SelectionDidChange(this, null);
		}
	}

	private void GlobalControlEvents_LongOperationEnded(object sender, System.EventArgs e)
	{
		// Queued at ApplicationIdle so CanChangeCellStyle is re-read after pending dispatcher
		// work; this is also where a restore offer postponed by the long operation is retried.
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
		{
			RaisePropertyChanged("CanChangeCellStyle");
			OfferToRestoreBuiltinStyles();
		});
	}

	private void GlobalControlEvents_FormulaBoxEditingStarted(object sender, System.EventArgs args)
	{
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
		{
			RaisePropertyChanged("CanChangeCellStyle");
		});
	}

	private void GlobalControlEvents_FinishedCellEditing(object sender, BooleanEventArgs args)
	{
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
		{
			RaisePropertyChanged("CanChangeCellStyle");
		});
	}

	private void GlobalControlEvents_RequestCellEditing(object sender, RequestCellEditingEventArgs e)
	{
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate
		{
			RaisePropertyChanged("CanChangeCellStyle");
		});
	}

	private void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
	{
		// Unlike the editing events, object and sheet changes notify at once without going through
		// the dispatcher.
		RaisePropertyChanged("CanChangeCellStyle");
	}

	private void GlobalControlEvents_ActiveSheetChanged(object sender, System.EventArgs e)
	{
		RaisePropertyChanged("CanChangeCellStyle");
	}

	/// <summary>
	/// The event argument is not read, so callers pass null. A negative built-in id means the
	/// active cell has a custom style, matched by name; an empty name matches nothing and leaves
	/// selected_item null. A non-negative id matches the built-in entry with that id and no custom
	/// name. Example: id -1 with name Report selects the custom entry named Report.
	/// </summary>
	private void GlobalControlEvents_SelectionDidChange(object sender, SelectionChangedEventArgs e)
	{
		RefreshCustomStyles();
		int style_id = ExcelLib.GetActiveCellBuiltinStyleId();
		string custom_name = ((style_id < 0) ? ExcelLib.GetActiveCellCustomStyleName() : string.Empty);
		IEnumerable<MetaCellStyleItemData> enumerable = items.Where((MetaCellStyleItemData arg) => arg.CellStyleData != null && ((style_id < 0) ? (custom_name.Length > 0 && arg.CellStyleData.CustomName == custom_name) : (arg.CellStyleData.CustomName == null && (int)arg.CellStyleData.StyleId == style_id)));
		// If several entries qualify, only the first is kept.
		if (enumerable.Count() > 0)
		{
			selected_item = enumerable?.First();
		}
		else
		{
			selected_item = null;
		}
		RaisePropertyChanged("SelectedItem");
		// CanChangeCellStyle is raised too because the selection can change whether a style may be
		// applied.
		RaisePropertyChanged("CanChangeCellStyle");
	}

	private void GlobalControlEvents_DocumentLoaded(object sender, System.EventArgs e)
	{
		// Builds the gallery, then queues the restore offer at idle priority so it runs after
		// higher-priority dispatcher work.
		BuildItems();
		restoreOfferPending = true;
		Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)OfferToRestoreBuiltinStyles);
	}

	/// <summary>
	/// Does nothing unless a request is pending. While the document cannot be modified, the request
	/// survives only during a long operation, whose end calls this again. Otherwise the request is
	/// used up, and the question appears only when the library reports damaged built-in styles.
	/// </summary>
	private void OfferToRestoreBuiltinStyles()
	{
		if (!restoreOfferPending)
		{
			return;
		}
		DocumentViewModel documentViewModel = ViewModelsFactory.DocumentViewModel;
		if (!documentViewModel.CanModifyDocument)
		{
			// A long operation is still running; retry when it ends. Drop the request
			// if the document simply cannot be modified.
			restoreOfferPending = documentViewModel.IsInLongOperation;
			return;
		}
		// Cleared before the question, so a later LongOperationEnded cannot show it again.
		restoreOfferPending = false;
		if (!ExcelLib.HasDamagedBuiltinCellStyles())
		{
			return;
		}
		GaldeTixResult galdeTixResult = GaldeTix.Show(OfficeStrings.SheetsRestoreCellStylesQuestion, OfficeStrings.SheetsRestoreCellStylesTitle, GaldeTixButton.YesNoCancel);
		// No and Cancel are treated alike; a refused edit gate or a failed restore leaves the
		// gallery as it was.
		if (galdeTixResult == GaldeTixResult.Yes && BeginEditGate.TryPassEditGate() && ExcelLib.RestoreBuiltinCellStyles())
		{
			// A successful restore changes the built-in styles, so the list is rebuilt and the
			// active cell re-matched.
			BuildItems();
			GlobalControlEvents_SelectionDidChange(this, null);
		}
	}

	/// <summary>
	/// Builds the fixed built-in list in display order under five localized group headers and
	/// records it with the current revision. Clearing custom_names makes RefreshCustomStyles always
	/// produce a fresh items list with custom styles prepended and taken built-in names filtered
	/// out.
	/// </summary>
	private void BuildItems()
	{
		items = new List<MetaCellStyleItemData>();
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Normal
		}, OfficeStrings.SheetsCellStyleString0));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Bad
		}, OfficeStrings.SheetsCellStyleString0));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Good
		}, OfficeStrings.SheetsCellStyleString0));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Neutral
		}, OfficeStrings.SheetsCellStyleString0));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Calculation
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Check_Cell
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Explanatory_Text
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Input
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Linked_Cell
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Note
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Output
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Warning_Text
		}, OfficeStrings.SheetsCellStyleString1));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Heading_1
		}, OfficeStrings.SheetsCellStyleString2));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Heading_2
		}, OfficeStrings.SheetsCellStyleString2));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Heading_3
		}, OfficeStrings.SheetsCellStyleString2));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Heading_4
		}, OfficeStrings.SheetsCellStyleString2));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Title
		}, OfficeStrings.SheetsCellStyleString2));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Total
		}, OfficeStrings.SheetsCellStyleString2));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_1_20
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_2_20
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_3_20
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_4_20
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_5_20
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_6_20
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_1_40
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_2_40
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_3_40
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_4_40
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_5_40
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_6_40
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_1_60
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_2_60
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_3_60
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_4_60
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_5_60
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_6_60
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_1
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_2
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_3
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_4
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_5
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Accent_6
		}, OfficeStrings.SheetsCellStyleString3));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Comma
		}, OfficeStrings.SheetsCellStyleString4));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Comma_0
		}, OfficeStrings.SheetsCellStyleString4));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Currency
		}, OfficeStrings.SheetsCellStyleString4));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Currency_0
		}, OfficeStrings.SheetsCellStyleString4));
		items.Add(new MetaCellStyleItemData(new CellStyleItemData
		{
			StyleId = BuiltInStyle.Percent
		}, OfficeStrings.SheetsCellStyleString4));
		// items and builtin_items briefly share one list; RefreshCustomStyles then assigns a new
		// list to items, so custom entries never get added to the built-in list.
		builtin_items = items;
		builtin_items_revision = ExcelLib.GetCellStylesRevision();
		custom_names = null;

		RefreshCustomStyles();
		RaisePropertyChanged("CanChangeCellStyle");
	}

	/// <summary>
	/// Re-announces Items and CanChangeCellStyle without rebuilding anything.
	/// </summary>
	public void InvalidateRibbonProperties()
	{
		RaisePropertyChanged("Items");
		RaisePropertyChanged("CanChangeCellStyle");
	}

	protected void RaisePropertyChanged(string property_name)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
	}
}
