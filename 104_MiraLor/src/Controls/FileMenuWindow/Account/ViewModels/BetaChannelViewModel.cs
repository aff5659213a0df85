/*
 * Binds the user's update channel and a link command, keeping the channel in step with a shared
 * store. The constructor reads the current channel and subscribes to the store's change event, and
 * Dispose removes that subscription. Setting IsBetaUser from the view writes to the store and
 * shows a confirmation dialog. A change arriving from the store only updates the field and
 * notifies bindings. GoTo opens a web page and adds exchange-code parameters when the user is
 * signed in.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using QuareFen.Utils;
using MiraLor.AutoUpdate;
using MiraLor.DialogServices;
using MiraLor.Utils;
using MiraLor.Utils.Products;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels
{
    public class BetaChannelViewModel : BindableBase, IBetaChannelViewModel
    {
        /// <summary>
        /// Base address that GoTo opens; for signed-in users, query parameters are appended to it.
        /// </summary>
        private const string InsiderHubUrl = "https://accounts.vendor.example?redirect=https%3A%2F%2Fsupport.vendor.example%2Finsider-hub";

        private readonly CommonDialogService dialogService;
        private readonly IUpdateChannelStore updateChannelStore;
        private readonly ILogger logger;
        private readonly IBrivoViaService brivoViaService;

        private UpdateChannel isBetaUser;
        private bool disposed = false;

        private DelegateCommand goToCommand;

        public BetaChannelViewModel(
            IDialogsService dialogsService, IUpdateChannelStore updateChannelStore, ILogger logger,
            IBrivoViaService brivoViaService)
        {
            // The cast needs the injected service to be a CommonDialogService; any other
            // implementation throws InvalidCastException here.
            dialogService = (CommonDialogService)dialogsService;
            this.logger = logger;
            this.brivoViaService = brivoViaService;
            this.updateChannelStore = updateChannelStore;

            this.goToCommand = new DelegateCommand(GoTo);

            isBetaUser = this.updateChannelStore.GetUpdateChannel();

            this.updateChannelStore.UpdateChannelChanged += BetaChannelViewModel_UpdateChannelChanged;
        }

        public ICommand GoToCommand => goToCommand;

        public UpdateChannel IsBetaUser 
        { 
            get => isBetaUser;
            set 
            { 
                // The store write and the message box run on every set, even when the value is
                // unchanged. If the store raises UpdateChannelChanged in response, the handler
                // finds the values equal and does nothing.
                SetProperty(ref isBetaUser, value);
                updateChannelStore.SetUpdateChannel(IsBetaUser);
                ShowMessageBox(IsBetaUser == UpdateChannel.Beta);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    updateChannelStore.UpdateChannelChanged -= BetaChannelViewModel_UpdateChannelChanged;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Posted with InvokeAsync, so the dialog opens after the setter returns. Beta gets the
        /// information image and the beta text; Release gets a warning with the product name
        /// formatted into the message.
        /// </summary>
        private void ShowMessageBox(bool isBetaUser)
        {
            EldaNix.Current.Dispatcher.InvokeAsync(() =>
            {
                var message = isBetaUser ?
                    SharedStrings.OnBetaUserMessage :
                    string.Format(SharedStrings.OffBetaUserMessage,
                        new ProductIdentifier().Identify().ProductName);

                var title = SharedStrings.BetaUserMessageTitle;
                var image = isBetaUser ? GaldeTixImage.Information : GaldeTixImage.Warning;

                dialogService.ShowMessageBox(
                    message,
                    title,
                    GaldeTixButton.Close,
                    image);
            });
        }

        /// <summary>
        /// Assigns the field rather than the property, so a change made elsewhere is not written
        /// back to the store and shows no dialog.
        /// </summary>
        private void BetaChannelViewModel_UpdateChannelChanged(object sender, EventArgs e)
        {
            var storeIsBetaUser = updateChannelStore.GetUpdateChannel();

            if (storeIsBetaUser != IsBetaUser)
            {
                isBetaUser = storeIsBetaUser;
                RaisePropertyChanged(nameof(IsBetaUser));
            }
        }

        /// <summary>
        /// This is async void, so failures have to be caught here. ConfigureAwait(true) resumes on
        /// the captured context before the URL opens.
        /// </summary>
        private async void GoTo()
        {
            try
            {
                string url = InsiderHubUrl;

                if (brivoViaService.User.IsLogged)
                {
                    var parameters = await brivoViaService.GetExchangeCodeParameters().ConfigureAwait(true);

                    url = UrlHelper.AppendQueryString(InsiderHubUrl, parameters);
                }

                UriUtils.OpenSafe(url);
            }
            catch (Exception ex)
            {
                logger.LogError(
                    $"Failed to open OfficeSuiteInsiderHub Url from {nameof(BetaChannelViewModel)} with error {ex}.");
            }
        }
    }
}
