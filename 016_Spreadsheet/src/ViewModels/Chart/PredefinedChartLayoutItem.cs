/*
 * Represents one predefined chart layout in a gallery, with a preview image and tooltip produced
 * lazily from the chart editor. Reading Image while the item is marked invalid queues
 * GeneratePreview on the WPF dispatcher at idle priority and returns the current image, possibly
 * null. When the queued work runs, it sets Image and the tooltip properties, whose notifications
 * make bindings read them again. Invalidate clears the image and re-marks the item, so the next
 * read regenerates it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using DocumentLibrary;
using System.Windows.Threading;
using QuareFen.Wpf.Utils;
using MiraLor;
using MiraLor.Utils;
using QuareFen.Core.Contracts.Interfaces;

namespace Spreadsheet.ViewModels.Chart
{
    public class PredefinedChartLayoutItem : INotifyPropertyChanged
    {
        private ImageSource _image;
        private bool _invalid;
        private IChartEditor _chartEditor;
        private readonly IAppResourcesProvider _resourcesProvider;

        private string _tooltipTitle;
        private string _tooltipDescription;

        public PredefinedChartLayoutItem(IChartEditor chartEditor, IAppResourcesProvider resourcesProvider)
        {
            // Starts at index 1 and marked invalid, so the first read of Image triggers a preview.
            Index = 1;
            _image = null;
            _invalid = true;
            _chartEditor = chartEditor;
            _resourcesProvider = resourcesProvider;
        }

        public bool AbortPreview { get; set; }

        public uint Index { get; set; }

        public ImageSource Image
        {
            get
            {
                if (_invalid)
                {
                    GeneratePreview(_chartEditor);
                }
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
            get
            {
                return _tooltipDescription;
            }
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
            get
            {
                return _tooltipTitle;
            }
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
            _chartEditor = chartEditor;
            _invalid = true;
            // When an image was shown, clearing it raises a change, so a bound view reads Image
            // again and starts a new preview.
            Image = null;
        }

        internal void GeneratePreview(IChartEditor chartEditor)
        {
            // The flag is cleared before queuing, so further reads of Image while the work is
            // pending do not queue more previews.
            _invalid = false;
            // Post the preview generation to come after WPF finishes up existing tasks
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(delegate()
            {
                // Nothing is drawn when the item was aborted, no chart is selected, or Index is
                // not below the number of layouts; for example, Index 3 needs at least four
                // layouts.
                if (!this.AbortPreview && chartEditor.hasChartSelection() && chartEditor.getChartLayoutsCount() > this.Index)
                {
                    int iCurrentDpi = UIHelper.GetCurrentDPI();
                    SkBitmapWrapper img = chartEditor.getChartLayoutPreview(this.Index, 60.0, 60.0, iCurrentDpi);

                    Image = img.ToImageSource(null);

                    ToolTipTitle = String.Format(OfficeSuite.Localization.Resources.OfficeStrings.ttChartLayoutTooltip, Index);

                    string descr = string.Empty;
                    foreach (string resKey in chartEditor.getChartLayoutTooltip(Index))
                    {
                        // A separator is added before each part once the text is non-empty. Keys
                        // resolving to "A" and "B" give "A\nB", and a key with no resource adds an
                        // empty part.
                        if (!string.IsNullOrEmpty(descr))
                        {
                            descr += "\n";
                        }
                        descr += _resourcesProvider.GetString(resKey) ?? string.Empty;
                    }

                    ToolTipDescription = descr;
                }
            }));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
