/*
 * Keeps the chart editor's list of predefined chart styles, and the selected one, in step with the
 * chart. UpdateStylesList rebuilds the items from the editor and marks the one matching the
 * current style. Choosing an item through SelectedChartStyle or SetStyleId cancels previews and
 * pending edits, then applies the style through changeChart. A global preview request instead
 * applies the hovered style in a background preview task that begins changes on the editor, which
 * is why the other paths cancel changes first.
 */
using System;
using System.Collections.Generic;
using Spreadsheet.EventSources;
using MiraLor;
using DocumentLibrary;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Chart
{
	public class ChartStylesViewModel : ChartBaseViewModel
	{
		private ChartStylesItem _chartStyle;

		public List<ChartStylesItem> PredefinedChartStyles
		{
			get
			{
				return _predefinedStyles;
			}
			set
			{
				if (_predefinedStyles != value)
				{
					_predefinedStyles = value;
					RaisePropertyChanged("PredefinedChartStyles");
				}
			}
		}

		/// <summary>
		/// Applies the style only when it differs from the chart's current one, then points the
		/// selection at the matching item. An edit still in progress, such as one begun by a
		/// preview, is cancelled first.
		/// </summary>
		internal void SetStyleId(int styleId)
		{
			Preview.ShapesPreviewManager.CancelAll();

			if (chartEditor()?.isPerformingChanges() ?? false)
			{
				chartEditor()?.cancelChanges();
			}

			if (chartEditor()?.getCurrentChartStyleID() != styleId)
			{
				changeChart(() =>
				{
					chartEditor()?.setStyleByID(styleId);
				});
			}

			SelectedChartStyle = PredefinedChartStyles.Find(item => item.StyleId == styleId);
		}

		public ChartStylesItem SelectedChartStyle
		{
			get
			{
				return _chartStyle;
			}
			set
			{
				// The field is assigned before SetStyleId runs, so when SetStyleId sets this
				// property back to the same item the check fails and the recursion stops. The
				// notification below is raised even when nothing changed.
				if (_chartStyle != value)
				{
					_chartStyle = value;
					if (value != null)
					{
						SetStyleId(_chartStyle.StyleId);
					}
				}

				RaisePropertyChanged("SelectedChartStyle");
			}
		}
		
		public uint DefaultStyleIdForChartType(ChartStyleType type)
		{
			return 202;
		}

		public bool IsChartSelected
		{
			get
			{
				return chartEditor()?.hasChartSelection() ?? false;
			}
		}

		private List<ChartStylesItem> _predefinedStyles = new List<ChartStylesItem>();

		public ChartStylesViewModel(IChartEditor chartEditor, bool isExpanded = true)
			: base(chartEditor, isExpanded)
		{
			UpdateStylesList();
			GlobalControlEvents.ChartPreviewRequested += GlobalControlEvents_ChartPreviewRequested;
		}

		void GlobalControlEvents_ChartPreviewRequested(object sender, ChartPreviewEventArgs e)
		{
			// Skipped when the request carries no style or names the style already selected.
			if (e.StyleId != null && SelectedChartStyle?.StyleId != e.StyleId)
			{
				// Kill any running previews
				Preview.ShapesPreviewManager.CancelAll();

				// Stop any changes currently in progress
				IChartEditor chartEditor = this.chartEditor();
				if (chartEditor is not null)
				{
					ShapesPreview.ShapeEditorChangeLock.Acquire();
					try
					{
						if (chartEditor?.isPerformingChanges() ?? false)
						{
							chartEditor?.cancelChanges();
						}
						GlobalControlEvents.OnShapeEditorCancelEditing(this, EventArgs.Empty);
						chartEditor.clearElementSelection();
					}
					finally
					{
						ShapesPreview.ShapeEditorChangeLock.Release();
					}

					// Send the preview task to the background
					ShapesPreview.ChartPreviewTask task = new ShapesPreview.ChartPreviewTask(delegate (IUIAsyncCallback callback)
					{
						if (chartEditor is not null)
						{
							if (!chartEditor.isPerformingChanges())
							{
								chartEditor.beginChanges(); // BEGIN CHANGE

								chartEditor.setStyleByID((int)e.StyleId, callback);
								System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
								{
									GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs((int)DocumentChangeContext.Type.AllObjects));
								}));
							}
						}
					});

					ShapesPreview.ShapesPreviewTask dispatchedTask = new ShapesPreview.ShapesPreviewTask(task);
					Preview.ShapesPreviewManager.AddTask(500, task);
				}
			}
		}

		public void UpdatePreviews()
		{
			foreach (ChartStylesItem i in PredefinedChartStyles)
			{
				i.Invalidate();
			}
		}

		public void AbortPreviews()
		{
			if (PredefinedChartStyles != null)
			{
				foreach (ChartStylesItem i in PredefinedChartStyles)
				{
					i.AbortPreview = true;
				}
			}
		}

		public void UpdateStylesList()
		{
			uint count = (uint) (chartEditor()?.getChartStylesCount() ?? 0);
			IntVector styles = chartEditor()?.getAvailableChartStyles();
			List<ChartStylesItem> listItems = new List<ChartStylesItem>();
			int? curItemStyle = chartEditor()?.getCurrentChartStyleID();
			int selectedIdx = -1;
			for (int i = 0; i < count; ++i)
			{
				ChartStylesItem newStyle = new ChartStylesItem(chartEditor(), this);
				newStyle.StyleIndex = i;
				newStyle.StyleId = styles[i];
				// listItems.Count equals i at this point, so the ids run ChartStyle0Item,
				// ChartStyle1Item and so on.
				newStyle.AutomationId = "ChartStyle" + listItems.Count + "Item";
				if (newStyle.StyleId == curItemStyle)
				{
					selectedIdx = i;
				}
				newStyle.Invalidate();
				listItems.Add(newStyle);
			}
			// Called while PredefinedChartStyles still holds the old items, so their pending
			// previews are stopped before the list is swapped.
			AbortPreviews();

			PredefinedChartStyles = listItems;
			if ((count > 0) && (selectedIdx != -1))
			{
				// Set through the field so the style is not reapplied to the editor; if no item
				// matches, the previous selection stays.
				_chartStyle = listItems[selectedIdx];
			}
			RaisePropertyChanged("SelectedChartStyle");
		}

		internal void UpdateSelectedStyle()
		{
			int? styleId = chartEditor()?.getCurrentChartStyleID();
			// Find yields null when no item matches, which clears the selection; the field is set
			// directly, so nothing is sent to the editor.
			ChartStylesItem selectedStyle = this.PredefinedChartStyles.Find(item => item.StyleId == styleId);
			if (_chartStyle != selectedStyle)
			{
				_chartStyle = selectedStyle;
				RaisePropertyChanged("SelectedChartStyle");
			}
		}
	}
}
