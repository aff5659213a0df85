/*
 * Backs the sign-in-to-edit dialog. It lists three feature keys and offers Close and Sign In
 * commands that request closing with no result or with a positive SignInToEditDialogResult. The
 * dialog also closes by itself when the BrivoVia service reports a sign-in.
 */
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.DialogServices.Results;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using QuareFen.Wpf;
using System.Windows.Threading;
using System.Windows;

namespace MiraLor.WindowsStore.SignInToEdit
{
    public class SignInToEditDialogViewModel : DialogAware
    {
        private readonly IBrivoViaService brivoViaService;

        public SignInToEditDialogViewModel(IBrivoViaService brivoViaService)
        {
            Features = new[] {
                "KeepYourWorkFeature",
                "CloudStorage20GBFeature",
                "MultiPlatformFeature"
            };
            CloseCommand = new DelegateCommand(Close);
            SignInCommand = new DelegateCommand(SignIn);

            this.brivoViaService = brivoViaService;
            // One handler serves both sign-in events, so a normal or a single sign-in each close
            // the dialog.
            brivoViaService.SignedIn += BrivoViaService_SignedIn;
            brivoViaService.SingleSignedIn += BrivoViaService_SignedIn;
        }

        private void BrivoViaService_SignedIn(object sender, UserInfoArgs e)
        {
            // Unsubscribes from both events before closing so a second sign-in event cannot
            // request another close.
            brivoViaService.SignedIn -= BrivoViaService_SignedIn;
            brivoViaService.SingleSignedIn -= BrivoViaService_SignedIn;

            // The close request is posted to the application dispatcher, so RaiseRequestClose runs
            // on the UI thread after this handler returns.
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                RaiseRequestClose(null);
            });
        }

        public IEnumerable<string> Features { get; }

        public ICommand CloseCommand { get; }

        public ICommand SignInCommand { get; }

        public override void OnDialogClosed()
        {
            // Detaches from the service on any close. Removing a handler that is already detached
            // does nothing.
            brivoViaService.SignedIn -= BrivoViaService_SignedIn;
            brivoViaService.SingleSignedIn -= BrivoViaService_SignedIn;
        }

        private void Close()
        {
            RaiseRequestClose(null);
        }

        private void SignIn()
        {
            SignInToEditDialogResult res = new SignInToEditDialogResult(true);
            RaiseRequestClose(res);
        }
    }
}
