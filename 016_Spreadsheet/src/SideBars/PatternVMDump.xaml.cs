/*
 * Counts every PropertyChanged event raised by the shared PatternViewModel and exposes the count
 * as UpdateCount. Updatecounter binds to this control, so it shows the running total.
 */
using System.Windows;
using System.Windows.Controls;
using Spreadsheet.ViewModels;

namespace Spreadsheet.SideBars;

/// <summary>
/// Interaction logic for PatternVMDump.xaml
/// </summary>
public partial class PatternVMDump : UserControl, System.ComponentModel.INotifyPropertyChanged
{
    private int m_updatecount;
    public PatternVMDump()
    {
        InitializeComponent();
        Updatecounter.DataContext = this;
        Loaded += (s, e) =>
        {
            // Removing the handler before adding it keeps one subscription when Loaded fires
            // again, so each change is counted once.
            ViewModelsFactory.PatternViewModel.PropertyChanged -= PatternVMDump_PropertyChanged;
            ViewModelsFactory.PatternViewModel.PropertyChanged += PatternVMDump_PropertyChanged;
        };
        // Detaching on Unloaded stops counting while the control is off screen.
        Unloaded += (s, e) => ViewModelsFactory.PatternViewModel.PropertyChanged -= PatternVMDump_PropertyChanged;
    }

    private void PatternVMDump_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        m_updatecount++;
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("UpdateCount"));
    }

    public int UpdateCount { get { return m_updatecount; } }

    #region INotifyPropertyChanged Members

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    #endregion
}
