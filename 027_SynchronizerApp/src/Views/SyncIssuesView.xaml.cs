/*
 * Code-behind for the sync issues user control; it only loads its XAML and is not itself a dialog
 * window.
 */
using Synchronizer.WCF.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

#nullable enable

namespace SynchronizerApp.Views
{
    /// <summary>
    /// Interaction logic for SyncIssuesView.xaml
    /// </summary>
    public partial class SyncIssuesView : UserControl
    {
        public SyncIssuesView()
        {
            InitializeComponent();
        }
    }
}
