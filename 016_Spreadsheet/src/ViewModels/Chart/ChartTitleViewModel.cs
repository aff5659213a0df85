/*
 * Exposes whether the selected chart has a title, and its text, and turns edits into chart changes
 * through changeChart. Turning the title on sets an empty SerieFormula and turning it off removes
 * it. Text edits are checked by ChartFormulaValidator before being made into a formula.
 */
using DocumentLibrary;
using MiraLor;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels.Chart
{
	public class ChartTitleViewModel : ChartBaseViewModel
	{
		public ChartTitleViewModel(IChartEditor chartEditor, bool isExpanded = false)
			: base(chartEditor, isExpanded)
		{}

		public System.Windows.Input.ICommand SetChartTitleNone
		{
			// A new DelegateCommand is built on every read, and all of them share CommonCanExecute
			// for enablement.
			get { return new DelegateCommand(arg => DoSetChartTitleNone(), arg => CommonCanExecute()); }
		}

		public System.Windows.Input.ICommand SetChartTitleAbove
		{
			get { return new DelegateCommand(arg => DoSetChartTitleAbove(), arg => CommonCanExecute()); }
		}

		public bool HasChartTitle
		{
			get { return chartEditor()?.hasTitle() ?? false; }
			set 
			{
				// Each change is logged before the editor is checked. Both properties are raised
				// afterwards because the title text depends on whether a title exists.
				if (value != HasChartTitle)
				{
					Utils.ChartAnalytics.LogAction("EditTitle", CurrentChartType);
					if (chartEditor() != null)
					{
						if (value)
						{
							var defaultTitle = new SerieFormula();
							changeChart(() => {
								chartEditor()?.setTitle(defaultTitle);
							});
						}
						else
						{
							changeChart(() =>
							{
								chartEditor()?.removeTitle();
							});
						}
						RaisePropertyChanged("HasChartTitle");                            
						RaisePropertyChanged("ChartTitle");
					}
				}
			}
		}

		public string ChartTitle
		{
			get { return chartEditor()?.getTitle().getValue() ?? ""; }
			set
			{
				if (value != ChartTitle)
				{
					// With no validator, every value is accepted. A rejected value leaves the
					// title unchanged, and only HasChartTitle is raised.
					if (ChartFormulaValidator?.IsValidChartTitle(value, true) ?? true)
					{
						Utils.ChartAnalytics.LogAction("EditTitle", CurrentChartType);
						var newTitle = MakeFormula(value);
						changeChart(() =>
						{
							chartEditor()?.setTitle(newTitle);
						});

						RaisePropertyChanged("ChartTitle");
					}
					RaisePropertyChanged("HasChartTitle");
				}
			}
		}
		public IChartFormulaValidator ChartFormulaValidator { get; set; }

		private void DoSetChartTitleAbove()
		{
			HasChartTitle = true;
		}
		private void DoSetChartTitleNone()
		{
			HasChartTitle = false;
		}

		public System.Windows.Input.ICommand RemoveCommand
		{
			get { return new DelegateCommand(arg =>
				{
					CancelTextEditing();
					HasChartTitle = false;
				}, arg => CommonCanExecute()); }
		}
	}
}
