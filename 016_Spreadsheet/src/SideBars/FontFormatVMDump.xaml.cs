using System.ComponentModel;
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars
{
    /// <summary>
    /// Interaction logic for FontFormatVMDump.xaml
    /// </summary>
    public partial class FontFormatVMDump : UserControl, INotifyPropertyChanged
    {
        private int m_updatecount;
        public event PropertyChangedEventHandler PropertyChanged;

        public FontFormatVMDump()
        {
            InitializeComponent();
            Updatecounter.DataContext = this;
            // Subscribes to a shared view model; the handler is removed on Unloaded and added back on
            // Loaded, so the view model does not keep this panel reachable once it is closed.
            ViewModelsFactory.FontFormatViewModel.PropertyChanged += FontFormatViewModel_PropertyChanged;
            Loaded += (s, e) =>
            {
                ViewModelsFactory.FontFormatViewModel.PropertyChanged -= FontFormatViewModel_PropertyChanged;
                ViewModelsFactory.FontFormatViewModel.PropertyChanged += FontFormatViewModel_PropertyChanged;
            };
            Unloaded += (s, e) => ViewModelsFactory.FontFormatViewModel.PropertyChanged -= FontFormatViewModel_PropertyChanged;
        }

        /// <summary>
        /// Counts every property change of the font view model, whatever its name, and tells the
        /// bound counter to re-read UpdateCount.
        /// </summary>
        void FontFormatViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            m_updatecount = m_updatecount + 1;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("UpdateCount"));
            }
        }

        public int UpdateCount { get { return m_updatecount; } }
    }
}
