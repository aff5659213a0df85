using MiraLor.Account;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.LicenceLimitBanderol;
using QuareFen.BrivoVia;

namespace MiraLor.PostLoadActions
{
    /// <summary>
    /// Puts the banderols that the post-load actions decide on into the program's banderols view model.
    /// </summary>
    public class BanderolsPresenter
    {
        private readonly IBanderolsViewModel banderolsViewModel;
        private readonly IManageAccount manageAccount;
        private readonly IBrivoViaService brivoViaService;

        public BanderolsPresenter(IBanderolsViewModel banderolsViewModel, IManageAccount manageAccount, IBrivoViaService brivoViaService)
        {
            this.banderolsViewModel = banderolsViewModel;
            this.manageAccount = manageAccount;
            this.brivoViaService = brivoViaService;
        }

        /// <summary>
        /// The account's licence has no free device slot for this device.
        /// </summary>
        public void ShowLicenceLimitBanderol()
        {
            banderolsViewModel.AddBanderol(new LicenceLimitBanderolViewModel(manageAccount, brivoViaService));
        }
    }
}
