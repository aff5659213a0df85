/*
 * Backs the chart insert and edit dialog: it holds one ChartData, exposes its title, data range,
 * orientation, chart type and per-series ranges for binding, and redraws a preview image after
 * each accepted change. Each setter checks the new text with an ExcelLib validator, writes it into
 * the shared data only when valid, calls GeneratePreviewForChart and raises change notifications.
 * The preview call takes the data by reference and may rebuild its series, so setters that change
 * structure first restore the data range kept in originalDataRange and clear the series. The two
 * constructors set isNewChart, which decides whether ApplyChanges inserts a new chart or modifies
 * the selected one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor;
using MiraLor.Utils;
using OfficeSuite.Localization;
using Spreadsheet.Services;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
	/// <summary>
	/// Raises notifications by property name, so a name string that does not match a bound property
	/// leaves that binding stale.
	/// </summary>
	internal class ChartFormatDialogViewModel : INotifyPropertyChanged
	{
		public ObservableCollection<ChartTypeDescription> ChartTypes { get; set; }
		public CollectionViewSource CollectionView { get; set; }
		/// <summary>
		/// Setting this picks the matching entry in ChartTypes through the SelectedChartTypeItem
		/// setter, which can reset the range, series and labels, then rebuilds the preview and
		/// clears the series selection before refreshing the bound fields.
		/// </summary>
		internal ChartData ChartData
		{
			get { return data; }
			set
			{
				data = value;
				foreach (var type in ChartTypes) {
					if (type.ChartType == data.ChartType) {
						SelectedChartTypeItem = type;
						break;
					}
				}

				GeneratePreviewForChart(false);
				SelectedChartSeries = null;
				NotifyPropertyChanged("IsInNewSheet");
				NotifyPropertyChanged("IsSeriesInColumns");
				NotifyPropertyChanged("ChartTitle");
				NotifyPropertyChanged("HorizontalLabels");
				NotifyPropertyChanged("ChartDataRange");
				NotifyPropertyChanged("HasHorizontalLabels");
			}
		}
		/// <summary>
		/// Shared by every property; GeneratePreviewForChart may replace it through its ref
		/// argument.
		/// </summary>
		ChartData data = new ChartData();
		/// <summary>
		/// The data range as last accepted from the user or a constructor; restored before each
		/// structural change so values written back by the preview are not mistaken for user input.
		/// </summary>
		string originalDataRange;
		/// <summary>
		/// Kept only when an edited chart has no data range, so the chart type setter can restart
		/// from a fresh clone.
		/// </summary>
		ChartData original_chart_data;
		/// <summary>
		/// Preview size in pixels, passed with the screen DPI to the preview generator.
		/// </summary>
		public int PreviewWidth { get { return 480; } }
		public int PreviewHeight { get { return 288; } }
		public List<SeriesData> Series { get { return data.Series; } }
		SeriesData selectedChartSeries;
		/// <summary>
		/// Changing the selection refreshes every series field and the visibility of the X, Y and Z
		/// panels.
		/// </summary>
		public SeriesData SelectedChartSeries
		{
			get { return selectedChartSeries; }
			set
			{
				if (value != selectedChartSeries) {
					selectedChartSeries = value;
					NotifyPropertyChanged("SelectedChartSeries");
					NotifyPropertyChanged("SelectedSeriesName");
					NotifyPropertyChanged("SelectedSeriesXValues");
					NotifyPropertyChanged("SelectedSeriesYValues");
					NotifyPropertyChanged("SelectedSeriesZValues");
					NotifyPropertyChanged("SeriesDetailsVisibility");
					NotifyPropertyChanged("XSeriesDetailsVisibility");
					NotifyPropertyChanged("YSeriesDetailsVisibility");
					NotifyPropertyChanged("ZSeriesDetailsVisibility");
				}
			}
		}

		public string SelectedSeriesName
		{
			get { return selectedChartSeries?.Name; }
			set
			{
				// Assumes a series is selected; with none, reading Name here throws.
				if (value != selectedChartSeries.Name){
					selectedChartSeries.Name = value;
					NotifyPropertyChanged("SelectedSeriesName");
					GeneratePreviewForChart();
				}
			}
		}

		public string SelectedSeriesYValues
		{
			get { return selectedChartSeries?.YValues; }
			set
			{
				// Invalid input is not stored, but the notification is still raised so the bound
				// field reads back the last valid value and the typed text is undone.
				if (value != selectedChartSeries.YValues){
					if (ExcelLib.IsValidSeriesRange(value)) {
						selectedChartSeries.YValues = value;
						GeneratePreviewForChart();
					} 
					NotifyPropertyChanged("SelectedSeriesYValues");
				}
			}
		}

		public string SelectedSeriesXValues
		{
			get { return selectedChartSeries?.XValues; }
			set
			{
				if (value != selectedChartSeries.XValues){
					if (ExcelLib.IsValidSeriesRange(value)){
						selectedChartSeries.XValues = value;
						GeneratePreviewForChart();
					}
					NotifyPropertyChanged("SelectedSeriesXValues");
				}
			}
		}

		public string SelectedSeriesZValues
		{
			get { return selectedChartSeries?.ZValues; }
			set
			{
				if (value != selectedChartSeries.ZValues){
					if (ExcelLib.IsValidSeriesRange(value)) {
						selectedChartSeries.ZValues = value;
						GeneratePreviewForChart();
					} 
					NotifyPropertyChanged("SelectedSeriesZValues");
				}
			}
		}

		public Visibility SeriesDetailsVisibility
		{
			get {
				return selectedChartSeries != null ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public Visibility XSeriesDetailsVisibility
		{
			get{
				// Each axis panel shows only when a series is selected and that series has values
				// for the axis, so a series without ZValues hides the Z panel.
				return selectedChartSeries != null && selectedChartSeries.XValues != null ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public Visibility YSeriesDetailsVisibility
		{
			get{
				return selectedChartSeries != null && selectedChartSeries.YValues != null ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public Visibility ZSeriesDetailsVisibility
		{
			get{
				return selectedChartSeries != null && selectedChartSeries.ZValues != null ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		ImageSource previewImage;
		public ImageSource PreviewImage { get { return previewImage; } }

		bool isInNewSheetEnabled = true;
		/// <summary>
		/// Cleared directly in the edit constructor; the private setter is not called anywhere in
		/// this class.
		/// </summary>
		public bool IsInNewSheetEnabled
		{
			get { return isInNewSheetEnabled; }
			private set
			{
				if (value != isInNewSheetEnabled){
					isInNewSheetEnabled = value;
					NotifyPropertyChanged("IsInNewSheet");
				}
			}
		}
		public bool IsInNewSheet
		{
			get { return data.IsInNewSheet; }
			set{
				if (value != data.IsInNewSheet){
					data.IsInNewSheet = value;
					NotifyPropertyChanged("IsInNewSheet");
				}
			}
		}
		/// <summary>
		/// Mapped to an int for a two-choice selector: a false or unset IsSeriesInColumns gives 1
		/// and true gives 0, so null reads as 1.
		/// </summary>
		public int IsSeriesInColumns
		{
			get { return (data.IsSeriesInColumns.GetValueOrDefault() == false) ? 1 : 0; }
			set{
				// Writing 0 stores true; the series list is emptied so the preview rebuilds them
				// in the new orientation, and a new chart also drops its label and name ranges,
				// which depended on the old orientation.
				if (value != ((data.IsSeriesInColumns.GetValueOrDefault() == false) ? 1 : 0)){
					// make sure we don't fool ourselves with the changes we make
					data.DataRange = originalDataRange;
					data.IsSeriesInColumns = (value == 0);
					data.Series = new List<SeriesData>();

					if (isNewChart) {
						data.HorizontalLabels = null;
						data.SeriesNameRange = null;
					}

					GeneratePreviewForChart(false);
					NotifyPropertyChanged("IsSeriesInColumns");
				}
			}
		}

		public bool IsSeriesInColumnsEnabled{
			get {
				// Off when there is no data range and for the two surface types, whose orientation
				// the chart type setter fixes to columns.
				return !string.IsNullOrEmpty (data.DataRange) && (data.ChartType != ChartTypeUI.CT_SurfaceContour && data.ChartType != ChartTypeUI.CT_SurfaceWireless);
			}
		}

		public string ChartTitle
		{
			get { return data.Title; }
			set
			{
				if (value != data.Title){
					if (ExcelLib.IsValidChartTitle(value)) {
						data.Title = value;
						// the charts enjoys re-generation for a title
						GeneratePreviewForChart();
					}

					NotifyPropertyChanged("ChartTitle");
				}
			}
		}
		public bool HasHorizontalLabels
		{
			// Bubble charts have no horizontal label field, so the dialog hides it for both bubble
			// types.
			get { return data.ChartType != ChartTypeUI.CT_Bubble && data.ChartType != ChartTypeUI.CT_Bubble3D; }
		}
		public string HorizontalLabels
		{
			get { return data.HorizontalLabels; }
			set
			{
				if (value != data.HorizontalLabels){
					if (ExcelLib.IsValidChartHorizontalLabels(value)) {
						data.HorizontalLabels = value;
						// don't generate a new series here, just a new chart
						GeneratePreviewForChart();
					}

					NotifyPropertyChanged("HorizontalLabels");
				}
			}
		}
		/// <summary>
		/// A valid new range becomes the restore point, and the series of both the working data and
		/// the kept clone are emptied so neither holds series from the old range.
		/// </summary>
		public string ChartDataRange
		{
			get { return data.DataRange; }
			set{
				if (value != data.DataRange){
					if (ExcelLib.IsValidChartDataRange(value)) {
						originalDataRange = value;
						data.DataRange = value;
						data.Series = new List<SeriesData>();
						GeneratePreviewForChart(false);
						if (original_chart_data != null)
							original_chart_data.Series = new List<SeriesData>();
					}

					// The orientation properties are refreshed as well, since whether they are
					// enabled depends on the data range.
					NotifyPropertyChanged("ChartDataRange");
					NotifyPropertyChanged("IsSeriesInColumns");
					NotifyPropertyChanged("IsSeriesInColumnsEnabled");
				}
			}
		}

		ChartTypeDescription selectedChartTypeItem;
		public ChartTypeDescription SelectedChartTypeItem
		{
			get { return selectedChartTypeItem; }
			set
			{
				// Starts from the accepted range, or from the clone when the edited chart had
				// none.
				if (value != selectedChartTypeItem){
					// make sure we don't fool ourselves with the changes we make
					if (originalDataRange != null)
						data.DataRange = originalDataRange;
					else
						data = original_chart_data.Clone ();

					// For a new chart the orientation is forced to columns for a single-column
					// range or a surface type, and otherwise left unset; labels, names and series
					// are cleared so the preview derives them again.
					if (isNewChart) {
						// make sure the checkbutton for orientation is enebale/disabled correctly
						var range = new ExcelRange(data.DataRange);
						if (range.ColumnsCount == 1)
							data.IsSeriesInColumns = true;
						else if (value != null && (value.ChartType == ChartTypeUI.CT_SurfaceWireless || value.ChartType == ChartTypeUI.CT_SurfaceContour))
							data.IsSeriesInColumns = true;
						else
							data.IsSeriesInColumns = null;
						
						data.HorizontalLabels = null;
						data.SeriesNameRange = null;
						data.Series = new List<SeriesData> ();
					}

					selectedChartTypeItem = value;
					// The value is dereferenced here, so a null selection throws.
					data.ChartType = value.ChartType;

					GeneratePreviewForChart(false);
					NotifyPropertyChanged("SelectedChartTypeItem");
					NotifyPropertyChanged("HasHorizontalLabels");
					NotifyPropertyChanged("IsSeriesInColumnsEnabled");
					NotifyPropertyChanged("IsSeriesInColumns");
				}
			}
		}

		public int ActivePage { get; private set; }
		public string InsertButtonTitle { get; private set; }
		public bool IsValidChart { get { return previewImage != null; } }

		/// <summary>
		/// Id of the object selected when the edit dialog opened; -1 until the edit constructor
		/// sets it.
		/// </summary>
		int selected_object = -1;

		// Constructor for edit dialog
		internal ChartFormatDialogViewModel(ChartData editData, int activePage)
		{
			ActivePage = activePage;
			data = editData;
			isInNewSheetEnabled = false;
			originalDataRange = data.DataRange;

			// The object is deselected while the dialog is open and selected again on cancel or
			// apply.
			selected_object = ViewModelsFactory.GraphicsViewModel.SelectedObjectId;
			ExcelLib.DeselectObject();

			if (originalDataRange == null)
				original_chart_data = data.Clone ();

			isNewChart = false;

			CommonInit();
			// The backing field is set directly so the setter's reset logic does not run; Single
			// throws unless exactly one listed type matches, and each type appears once in the
			// list.
			selectedChartTypeItem = ChartTypes.Single(el => el.ChartType == editData.ChartType);
			NotifyPropertyChanged("SelectedChartTypeItem");
			NotifyPropertyChanged("HasHorizontalLabels");
			GeneratePreviewForChart(false);
			// The edit dialog labels its confirm button as an update, the insert dialog as an
			// insert.
			InsertButtonTitle = LocalizersRegistry.Localize("GeneralDialog_Update");
		}

		bool isNewChart;
		// Constructor for insert dialog
		public ChartFormatDialogViewModel()
		{
			isNewChart = true;
			// A new chart starts from the address of the active range.
			data.DataRange = ExcelLib.ActiveRange.FullAddress;
			originalDataRange = data.DataRange;
			CommonInit();
			InsertButtonTitle = LocalizersRegistry.Localize("GeneralDialog_Insert");
		}

		void CommonInit()
		{
			// The order of this list is the order shown in the dialog.
			ChartTypes = new ObservableCollection<ChartTypeDescription>
			{
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_Column),
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_ColumnClustered),
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_ColumnStacked),
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_ColumnStacked100),
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_ColumnClustered3D),
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_ColumnStacked3D),
				new ChartTypeDescription("Label_Column", ChartTypeUI.CT_ColumnStacked1003D),
				new ChartTypeDescription("Label_Bar", ChartTypeUI.CT_Bar),
				new ChartTypeDescription("Label_Bar", ChartTypeUI.CT_BarClustered),
				new ChartTypeDescription("Label_Bar", ChartTypeUI.CT_BarStacked),
				new ChartTypeDescription("Label_Bar", ChartTypeUI.CT_BarStacked100),
				new ChartTypeDescription("Label_Bar", ChartTypeUI.CT_BarClustered3D),
				new ChartTypeDescription("Label_Bar", ChartTypeUI.CT_BarStacked3D),
				new ChartTypeDescription("Label_Line", ChartTypeUI.CT_Line),
				new ChartTypeDescription("Label_Line", ChartTypeUI.CT_Line3D),
				new ChartTypeDescription("Label_Line", ChartTypeUI.CT_LineStacked100),
				new ChartTypeDescription("Label_LineWithMarkers", ChartTypeUI.CT_LineMarkers),
				new ChartTypeDescription("Label_LineWithMarkers", ChartTypeUI.CT_LineMarkersStacked),
				new ChartTypeDescription("Label_LineWithMarkers", ChartTypeUI.CT_LineMarkersStacked100),
				new ChartTypeDescription("Label_Area", ChartTypeUI.CT_AreaMarked),
				new ChartTypeDescription("Label_Area", ChartTypeUI.CT_AreaMarkedStacked),
				new ChartTypeDescription("Label_Area", ChartTypeUI.CT_AreaMarkedStacked100),
				new ChartTypeDescription("Label_Pie", ChartTypeUI.CT_PieOfPie),
				new ChartTypeDescription("Label_Pie", ChartTypeUI.CT_PieExploded),
				new ChartTypeDescription("Label_Pie", ChartTypeUI.CT_BarOfPie),
				new ChartTypeDescription("Label_Pie", ChartTypeUI.CT_DoughnutExploded),
				new ChartTypeDescription("Label_Pie", ChartTypeUI.CT_Pie3D),
				new ChartTypeDescription("Label_Scatter", ChartTypeUI.CT_XYScatter),
				new ChartTypeDescription("Label_Scatter", ChartTypeUI.CT_XYScatterLines),
				new ChartTypeDescription("Label_Scatter", ChartTypeUI.CT_XYScatterLinesMarkers),
				new ChartTypeDescription("Label_Bubble", ChartTypeUI.CT_Bubble),
				new ChartTypeDescription("Label_Bubble", ChartTypeUI.CT_Bubble3D),
				new ChartTypeDescription("Label_Stock", ChartTypeUI.CT_StockHighLowOpenClose),
				new ChartTypeDescription("Label_Stock", ChartTypeUI.CT_StockVolumeHighLowClose),
				new ChartTypeDescription("Label_Radar", ChartTypeUI.CT_Radar),
				new ChartTypeDescription("Label_Radar", ChartTypeUI.CT_RadarMarked),
				new ChartTypeDescription("Label_Radar", ChartTypeUI.CT_RadarFilled),
				new ChartTypeDescription("Label_Misc", ChartTypeUI.CT_SurfaceWireless),
				new ChartTypeDescription("Label_Misc", ChartTypeUI.CT_SurfaceContour)
			};

			// Grouped by each description's Group property so the picker shows sections.
			var view = new CollectionViewSource();
			view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
			view.Source = ChartTypes;
			CollectionView = view;
		}

		ICommand cmdApplyChanges;
		public ICommand ApplyChanges {
			get {
				// Created once and reused; apply is enabled only while a preview exists, that is
				// while the chart is valid.
				return cmdApplyChanges ?? (cmdApplyChanges = new DelegateCommand(
					arg => { DoApplyChanges(); },
					arg => { return previewImage != null; }
				));
			}
		}

		ICommand cmdCancelChanges;
		public ICommand CancelChanges {
			get {
				return cmdCancelChanges ?? (cmdCancelChanges = new DelegateCommand(
					arg => { DoCancelChanges(); },
					arg => { return true; }
				));
			}
		}

		void DoCancelChanges()
		{
			// Only the edit path deselected an object, so only it restores the selection.
			if (!isNewChart)
				ExcelLib.SelectObject(selected_object);
		}

		void DoApplyChanges()
		{
			// A new chart is inserted and the chart format side bar opens; an edited chart is
			// selected again so ModifySelectedChart acts on it.
			if (isNewChart) {
				ExcelLib.InsertChart (ChartData, true);
				SideBarsService.ShowSideBar("FormatChartSideBar", SideBarPosition.Left);
			} else {
				ExcelLib.SelectObject (selected_object);
				ExcelLib.ModifySelectedChart (ChartData);
			}
		}

		void GeneratePreviewForChart(bool keepSelectedItem = true)
		{
			// The selection is kept by index, because the preview may replace the series objects.
			var index = -1;
			if (keepSelectedItem)
				index = data.Series.IndexOf(selectedChartSeries);
			var dpi = UIHelper.GetCurrentDPI();
			previewImage = ExcelLib.GeneratePreviewForChart(ref data, PreviewWidth, PreviewHeight, 600, 350, dpi, dpi);
			NotifyPropertyChanged("IsValidChart");
			NotifyPropertyChanged("Series");
			// Example: with series 2 selected and only two series after regeneration, index 2 is
			// out of range and the first series is chosen; with no series the selection stays as
			// it was.
			if (keepSelectedItem && data.Series.Count > index && index > -1)
				SelectedChartSeries = data.Series[index];
			else if (data.Series.Count > 0)
				SelectedChartSeries = data.Series[0];
			// Raised last, after the series and selection notifications, once the new image is
			// stored.
			NotifyPropertyChanged("PreviewImage");
		}

		void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
