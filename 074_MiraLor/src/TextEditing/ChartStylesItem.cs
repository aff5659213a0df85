/*
 * View models for chart style and predefined chart layout gallery entries, plus a plain holder for
 * a six-accent color scheme. Each item draws its thumbnail lazily. Reading Image while the item is
 * marked invalid queues a render on the WPF dispatcher at ApplicationIdle priority, and that
 * render later assigns Image, which raises the change. Invalidate marks an item stale so the next
 * read queues a fresh render. AbortPreview suppresses queued renders, and neither item renders
 * while the chart editor reports no chart selection.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DocumentLibrary;
using QuareFen.Wpf.Utils;
using MiraLor;
using MiraLor.Utils;
using Color = System.Windows.Media.Color;


namespace TextEditing {
    public class ChartColorScheme {
        public uint Id;
        public Color Accent1 {
            get; set;
        }
        public Color Accent2 {
            get; set;
        }
        public Color Accent3 {
            get; set;
        }
        public Color Accent4 {
            get; set;
        }
        public Color Accent5 {
            get; set;
        }
        public Color Accent6 {
            get; set;
        }
    }


    public class ChartStylesItem : ViewModelBase
    {
        private System.Windows.Media.ImageSource _image;
		private bool _invalid;
        /// <summary>
        /// Bumped on each GeneratePreview. A queued render applies only if no newer request was
        /// issued after it, so older queued renders do nothing.
        /// </summary>
        private ulong _previewRequest;

        private IChartEditor _chartEditor;

        public ChartStylesItem(IChartEditor chartEditor)
        {
            _chartEditor = chartEditor;
            StyleIndex = 1;
        }

        public int StyleId { get; set; }
        public int StyleIndex { get; set; }

        public string AutomationId { get; set; }

        public bool AbortPreview { get; set; }

		public System.Windows.Media.ImageSource Image {
			get {
				// A stale read returns the old image at once and queues a render, and the new
				// image arrives later through the setter.
				if (_invalid)
					GeneratePreview();
				return _image;
			}

			set {
				if (_image != value) {
					_image = value;
					RaisePropertyChanged("Image");
				}
			}
		}

        internal void Invalidate()
		{
			_invalid = true;

			// Image changed to invalid, call RaisePropertyChanged to update the UI
			RaisePropertyChanged("Image");
		}

		internal void GeneratePreview()
		{
			_invalid = false;

            // If GeneratePreview runs twice before the dispatcher idles, the first callback holds
            // 1 against a counter of 2 and skips, so only the second renders.
            ulong my_prev_req = ++_previewRequest;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => {
                if (!AbortPreview && my_prev_req >= _previewRequest && _chartEditor.hasChartSelection()) {
                    // Renders an 80x52 thumbnail for StyleIndex at the current DPI. The setter
                    // raises Image only when the reference actually changes.
                    Image = _chartEditor.getChartStylePreview((uint)StyleIndex, 80, 52, UIHelper.GetCurrentDPI()).ToImageSource();
                }
            }));
		}
	}


    public class PredefinedChartLayoutItem : ViewModelBase
	{
		private System.Windows.Media.ImageSource _image;
		private bool _invalid;

        private IChartEditor _chartEditor;

        private readonly QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider _resourcesProvider;

        private string _tooltipTitle;
        private string _tooltipDescription;

        public PredefinedChartLayoutItem(IChartEditor chartEditor, QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider resourcesProvider)
        {
            // Starts invalid so the first read of Image triggers a render, whereas ChartStylesItem
            // starts valid until Invalidate is called.
            _invalid = true;

            _chartEditor = chartEditor;

            _resourcesProvider = resourcesProvider;

            Index = 1;
        }

        public bool AbortPreview { get; set; }

        public uint Index { get; set; }

		public System.Windows.Media.ImageSource Image
		{
			get
			{
				if (_invalid)
					GeneratePreview(_chartEditor);
				return _image;
			}

			set
			{
				if (_image != value)
				{
					_image = value;
					RaisePropertyChanged("Image");
				}
			}
		}

        public string ToolTipDescription
        {
            get { return _tooltipDescription; }
            set
            {
                if (_tooltipDescription != value)
                {
                    _tooltipDescription = value;
                    RaisePropertyChanged("ToolTipDescription");
                }
            }
        }

        public string ToolTipTitle
        {
            get { return _tooltipTitle; }
            set
            {
                if (_tooltipTitle != value)
                {
                    _tooltipTitle = value;
                    RaisePropertyChanged("ToolTipTitle");
                }
            }
        }

        internal void Invalidate(IChartEditor chartEditor)
		{
			_invalid = true;
			_chartEditor = chartEditor;
			// Setting null raises Image, unless it was already null, so bound views read it again
			// and the read regenerates using the new editor.
			Image = null;

		}

		internal void GeneratePreview(IChartEditor chartEditor)
		{
            _invalid = false;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                // Index must be below the editor's layout count. Items out of range keep whatever
                // image and tooltips they already had.
                if (!AbortPreview && chartEditor.hasChartSelection() && chartEditor.getChartLayoutsCount() > Index)
                {
                    var DPI = UIHelper.GetCurrentDPI();
                    SkBitmapWrapper bmpWrapper = chartEditor.getChartLayoutPreview(Index, 60, 60, DPI);
                    Image = bmpWrapper.ToImageSource();

                    ToolTipTitle = string.Format(OfficeSuite.Localization.Resources.OfficeStrings.ttChartLayoutTooltip, Index);

                    string description = string.Empty;

                    // Each tooltip part is a resource key, and the parts are joined with newlines.
                    // A missing resource adds nothing, and a newline is only added once the
                    // description is non-empty.
                    foreach (var s in chartEditor.getChartLayoutTooltip(Index))
                    {
                        if (!string.IsNullOrEmpty(description))
                        {
                            description += "\n";
                        }
                        description += _resourcesProvider.GetString(s) ?? string.Empty;
                    }

                    ToolTipDescription = description;
                }
            }));			
        }
	}
}
