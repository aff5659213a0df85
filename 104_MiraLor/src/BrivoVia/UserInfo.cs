using System;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.EventArguments;
using Prism.Mvvm;
using QuareFen.BrivoVia;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The signed-in user as the screens bind to it: one instance follows the account service's
    /// user and raises its properties when the user changes (sign-in, sign-out, another account).
    /// </summary>
    public class UserInfo : BindableBase
    {
        private User user;

        public UserInfo(IBrivoViaService brivoViaService)
        {
            user = brivoViaService.User ?? new User();
            brivoViaService.UserInfoChanged += BrivoViaService_UserInfoChanged;
        }

        public bool IsLogged => user.IsLogged;

        public string Name => user.Name;

        public string Email => user.Email;

        private void BrivoViaService_UserInfoChanged(object sender, UserInfoArgs e)
        {
            user = e.NewUser;
            RaisePropertyChanged(nameof(IsLogged));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(Email));
        }
    }
}
