/*
 * Builds the list of benefit strings shown to a signed-out free user, adding a storage quota
 * fetched from the service for the configured app id when it can. The constructor runs the load
 * command once. Each later activation reruns it only while no storage size has been fetched and no
 * load is in progress. A failed fetch is logged and leaves the storage line out, but the two fixed
 * benefit lines are still added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using System.Windows.Input;

namespace MiraLor
{
    public class LoggedOutFreeViewModel : UserViewModel
    {
        private readonly string appId;
        private readonly bool shouldLoadBenefits;
        private readonly IBrivoViaService brivoViaService;

        /// <summary>
        /// Set only after a successful storage fetch; once true, activation stops retrying the
        /// load.
        /// </summary>
        private bool isStorageInitialized;
        /// <summary>
        /// True while a load is running, so activation does not start an overlapping load during
        /// the awaited fetch.
        /// </summary>
        private bool isInitializing;

        public LoggedOutFreeViewModel(IUpdateChannelStore updateChannelStore, Func<IBetaChannelViewModel> betaChannelViewModel, string appId, bool shouldLoadBenefits, IBrivoViaService brivoViaService, Action manageAccount, IDialogsService dialogsService, IApplicationMode applicationMode, Func<UserInfo> currentUserFactory) : base(updateChannelStore, betaChannelViewModel, manageAccount, dialogsService, applicationMode, currentUserFactory)
        {
            this.appId = appId;
            this.shouldLoadBenefits = shouldLoadBenefits;
            this.brivoViaService = brivoViaService;

            LoadBenefitsCommand = new DelegateCommand(LoadBenefits);
            // LoadBenefits is async void, so the constructor can return before the fetch completes
            // and Benefits is filled in later.
            LoadBenefitsCommand.Execute(null);
        }

        public ICommand LoadBenefitsCommand { get; }

        /// <summary>
        /// Override to add additional activation logic.
        /// </summary>
        public override void OnActivated()
        {
            if (!isStorageInitialized && !isInitializing)
            {
                LoadBenefitsCommand.Execute(null);
            }
        }
        
        private async Task<long> GetStorageSize()
        {
            return (await brivoViaService.Api.GetFeaturesInapp(appId, default)).StorageSize;
        }

        private async void LoadBenefits()
        {
            // When this flag is false nothing runs, and Benefits is not assigned here.
            if (shouldLoadBenefits)
            {
                try
                {
                    isInitializing = true;

                    IList<string> freeBenefits = new List<string>();

                    long storageSize = 0;

                    try
                    {
                        storageSize = await GetStorageSize();

                        isStorageInitialized = true;
                    }
                    catch (Exception e)
                    {
                        Log.WriteError(nameof(LoggedOutFreeViewModel), e.ToString());
                    }

                    // A size of zero, which is also the value left after a failed fetch, drops the
                    // storage line, so the list then holds two entries instead of three.
                    if (storageSize > 0)
                        freeBenefits.Add(string.Format(SharedStrings.FreeBenefit1, storageSize.ToKBytesString()));

                    freeBenefits.Add(SharedStrings.FreeBenefit2);
                    freeBenefits.Add(SharedStrings.FreeBenefit3);

                    Benefits = freeBenefits;
                }
                finally
                {
                    // Cleared in finally so a later activation can retry even if building the list
                    // throws.
                    isInitializing = false;
                }
            }
        }
    }
}
