/*
 * Sets up the file menu ribbon tab and binds it to an availability view model built from the
 * application's recent-files view model.
 */
using MiraLor.Utils.Analytics;
using Telerik.Windows.Controls.RibbonView;

namespace MiraLor.Controls.Ribbon
{
    public partial class FileMenuTab : OfficeRadRibbonTab
    {
        Analytics analytics;
        public FileMenuTab()
        {
            InitializeComponent();

            analytics = new Analytics();

            // The cast throws if the running application is not an OfficeDocumentApplication.
            var recentViewModel = ((OfficeDocumentApplication)System.Windows.Application.Current).RecentFilesViewModel;
            DataContext = new FileMenuItemsAvailabilityViewModel(recentViewModel);
        }
    }
}
