/*
 * Code-behind for the chart styles panel; it forwards loading, data-context and global preview
 * events to the view model and to the base view's refresh methods. The layout-request handler is
 * subscribed in the constructor, re-subscribed on every load and removed on unload. The one-time
 * load handler refreshes the style list and both previews.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels.Chart;
using DocumentLibrary;
using QuareFen.Wpf.Utils;
using System.ComponentModel;
using Spreadsheet.EventSources;

namespace Spreadsheet.Views
{
	public partial class ChartStylesView : ChartBaseView
	{
		private GlobalControlEventSource controlEventSrc
		{
			get { return AppEventSourcesService.Instance.GlobalControlEventSource; } 
		}

		ChartStylesViewModel viewModel { get { return DataContext as ChartStylesViewModel; } }

		public ChartStylesView()
		{
			// Outside the designer, when Env reports the app is not running properly, the view is
			// left uninitialized with no handlers attached.
			if (!DesignerProperties.GetIsInDesignMode(this) && !Env.IsRunningProperly())
			{
				return;
			}

			DataContextChanged += _DataContextChanged;
			Loaded += _Loaded;
			controlEventSrc.ChartPreviewLayoutRequested += controlEventSrc_ChartPreviewLayoutRequested;
			Loaded += (s, e) =>
			{
				// Removing before adding keeps a single subscription, even though the constructor
				// already subscribed.
				controlEventSrc.ChartPreviewLayoutRequested -= controlEventSrc_ChartPreviewLayoutRequested;
				controlEventSrc.ChartPreviewLayoutRequested += controlEventSrc_ChartPreviewLayoutRequested;
			};
			Unloaded += (s, e) => controlEventSrc.ChartPreviewLayoutRequested -= controlEventSrc_ChartPreviewLayoutRequested;
			InitializeComponent();

			EventYard.ShapesPreviewRequested += EventYard_ShapesPreviewRequested;
		}

		private void _Loaded(object sender, RoutedEventArgs e)
		{
			if (viewModel is not null)
			{
				viewModel.UpdateStylesList();
			}

			Loaded -= _Loaded;
			// Passing a null sender gets past the sender check in the layout handler, so both
			// previews are refreshed.
			controlEventSrc_ChartPreviewStyleRequested(null, EventArgs.Empty);
			controlEventSrc_ChartPreviewLayoutRequested(null, EventArgs.Empty);
		}

		private void _DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ChartStylesViewModel oldValue = (ChartStylesViewModel)e.OldValue;
			ChartStylesViewModel newValue = (ChartStylesViewModel)e.NewValue;
			if (newValue != null)
			{
				newValue.chartEditor();
				// Refreshes only for a different view model that already has a chart editor.
				if (newValue != oldValue && newValue.chartEditor() != null)
				{
					_UpdateAll();
				}
			}
		}

		private void _UpdateAll()
		{
			_UpdateStyles();
			_UpdatePredefinedLayouts();
		}

		void controlEventSrc_ChartPreviewStyleRequested(object sender, EventArgs e)
		{
			_UpdateStyles();
		}

		private void EventYard_ShapesPreviewRequested(object sender, EventArgs e)
		{
			if (viewModel is not null)
			{
				viewModel.UpdatePreviews();
			}
		}

		void controlEventSrc_ChartPreviewLayoutRequested(object sender, EventArgs e)
		{
			// Requests raised by this view itself are ignored.
			if (sender != this)
			{
				_UpdatePredefinedLayouts();
			}
		}
	}
}
