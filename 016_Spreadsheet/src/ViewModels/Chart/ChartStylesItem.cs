/*
 * Holds one chart style thumbnail whose image is rendered lazily on the UI dispatcher. Invalidate
 * marks the image stale and raises Image. The next read of Image calls GeneratePreview, returns
 * the current image and queues rendering at idle priority. The queued work renders only if it is
 * the latest request, AbortPreview is not set and the owner still reports a selected chart. It
 * then stores the bitmap, which raises Image again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DocumentLibrary;
using System.Windows.Automation;
using ExcelLibInterop;
using MiraLor.Utils;
using QuareFen.Wpf.Utils;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartStylesItem : INotifyPropertyChanged
    {
        private ImageSource _image;
        private bool _invalid;
        /// <summary>
        /// Counts preview requests; each queued render compares its own number with this value to
        /// drop requests that a newer one has replaced.
        /// </summary>
        private ulong _previewRequest;

        private IChartEditor _chartEditor;
        private ChartStylesViewModel _owner;

        public ChartStylesItem(IChartEditor chartEditor, ChartStylesViewModel owner)
        {
            StyleIndex = 1;
            _chartEditor = chartEditor;
            _owner = owner;
        }

        public int StyleId
        {
            get; set;
        }
        public int StyleIndex
        {
            get; set;
        }
        public string AutomationId
        {
            get; set;
        }

        public bool AbortPreview { get; set; }
        public ImageSource Image
        {
            get
            {
                if (_invalid)
                    GeneratePreview();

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

        internal void Invalidate()
        {
            _invalid = true;
            RaisePropertyChanged("Image");
        }

        internal void GeneratePreview()
        {
            // Cleared before queuing, so reading Image in response to the later change
            // notification does not start another request.
            _invalid = false;
            ulong my_prev_req = ++_previewRequest;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (System.Action)(() =>
            {
                // If two invalidate-and-read cycles queue requests 1 and 2 before the idle pass,
                // request 1 sees 1 < 2 and skips, and only request 2 renders.
                if (AbortPreview == false && my_prev_req >= _previewRequest && (_owner?.IsChartSelected ?? false))
                {
                    // StyleIndex, which the constructor sets to 1 by default, is passed as a uint
                    // together with 80.0, 52.0 and the current DPI.
                    Image = _chartEditor.getChartStylePreview((uint)StyleIndex, 80.0, 52.0,
                        (double)UIHelper.GetCurrentDPI()).ToImageSource();
                }
            }));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string property_name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
