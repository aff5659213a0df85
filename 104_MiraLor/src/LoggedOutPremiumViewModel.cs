/*
 * Premium variant of the signed-out view model whose benefits arrive ready-made: the constructor
 * passes the shared dependencies to the base and assigns the given premium benefit strings
 * directly, with no loading or service calls.
 */
using System;
using System.Collections.Generic;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;

namespace MiraLor
{
    public class LoggedOutPremiumViewModel : UserViewModel
    {
        public LoggedOutPremiumViewModel(IUpdateChannelStore updateChannelStore, IEnumerable<string> premiumBenefits, Func<IBetaChannelViewModel> betaChannelViewModel, Action manageAccount, IDialogsService dialogsService, IApplicationMode applicationMode, Func<UserInfo> currentUserFactory) : base(updateChannelStore, betaChannelViewModel, manageAccount, dialogsService, applicationMode, currentUserFactory)
        {
            Benefits = premiumBenefits;
        }
    }
}
