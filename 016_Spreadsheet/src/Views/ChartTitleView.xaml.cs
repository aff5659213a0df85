/*
 * Code-behind for the chart title panel; whenever its data context becomes a ChartTitleViewModel,
 * it syncs the preset combo box and hands the model to the inner title view.
 */
using System.Windows;
using System.Windows.Controls;
using DocumentLibrary;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Chart;
using MiraLor;
using System.ComponentModel;

namespace Spreadsheet.Views
{
	public partial class ChartTitleView : ChartBaseView
	{
		public ChartTitleView()
		{
			if (!DesignerProperties.GetIsInDesignMode(this) && !Env.IsRunningProperly())
			{
				return;
			}

			DataContextChanged += _DataContextChanged;

			InitializeComponent();
		}

		private void _DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (DataContext is ChartTitleViewModel)
			{
				ChartTitleViewModel m = DataContext as ChartTitleViewModel;
				// SetCurrentValue keeps any binding on SelectedIndex; index 1 means a title is
				// shown and 0 means none.
				_chartTitlePresetComboBox.SetCurrentValue(ComboBox.SelectedIndexProperty, m.HasChartTitle ? 1 : 0);
				TitleView.SetViewModel(m);
			}
		}
	}
}
