/*
 * The flag is written on the view model that ViewModelUtils.ViewModelMainWindow returns, which
 * need not be this item's DataContext.
 */
using MiraLor;
using System.Windows.Controls;
using System.Windows;

namespace PowerPoint
{
    /// <summary>
    /// Sets PowerPointViewModel.PasteOptionsContextShown while it is loaded.
    /// </summary>
    public partial class PasteOptionsRadMenuItem : Telerik.Windows.Controls.RadMenuItem
    {
        public PasteOptionsRadMenuItem()
        {
            InitializeComponent();
        }

        private void PasteOptions_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.PasteOptionsContextShown = true;
        }

        private void PasteOptions_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.PasteOptionsContextShown = false;
        }

        /// <summary>
        /// Fetched again on each access; the handlers assume it is not null.
        /// </summary>
        private PowerPointViewModel ViewModel
        {
            get { return ViewModelUtils.ViewModelMainWindow; }
        }
    }
}
