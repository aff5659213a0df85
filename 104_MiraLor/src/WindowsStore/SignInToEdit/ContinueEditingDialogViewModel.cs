/*
 * View model for the continue-editing dialog, whose three commands each close it with a result.
 * Close gives a null result, SignIn gives a result with the first flag set, and StartFreeTrial
 * gives one with the second flag set. A sign-in reported by the service also closes the dialog
 * with a null result. The constructor subscribes the handler, and both the handler and
 * OnDialogClosed unsubscribe it.
 */
namespace MiraLor.WindowsStore.SignInToEdit;

using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.DialogServices.Results;
using MiraLor.TagManager.Providers.ViewMode;
using Prism.Commands;

public class ContinueEditingDialogViewModel : DialogAware
{
    private readonly IBrivoViaService brivoViaService;

    public ContinueEditingDialogViewModel(IBrivoViaService brivoViaService, IViewModeConfigurationProvider viewModeConfigProvider)
    {
        this.CloseCommand = new DelegateCommand(this.Close);
        this.SignInCommand = new DelegateCommand(this.SignIn);
        this.FreeTrialCommand = new DelegateCommand(this.StartFreeTrial);

        this.brivoViaService = brivoViaService;
        // A missing provider or configuration hides the sign-in message.
        this.IsSignInMessageVisible = viewModeConfigProvider?.GetViewModeConfig()?.SignInToEdit ?? false;

        // Both sign-in events lead to the same handler. They stay subscribed until one of them
        // fires or the dialog closes.
        brivoViaService.SignedIn += this.BrivoViaService_SignedIn;
        brivoViaService.SingleSignedIn += this.BrivoViaService_SignedIn;
    }

    public ICommand CloseCommand { get; }

    public ICommand SignInCommand { get; }

    public ICommand FreeTrialCommand { get; }

    public bool IsSignInMessageVisible { get; }

    public override void OnDialogClosed()
    {
        // Detaching here means sign-ins after the dialog has closed no longer reach this view
        // model.
        this.brivoViaService.SignedIn -= this.BrivoViaService_SignedIn;
        this.brivoViaService.SingleSignedIn -= this.BrivoViaService_SignedIn;
    }

    private void BrivoViaService_SignedIn(object? sender, UserInfoArgs e)
    {
        this.brivoViaService.SignedIn -= this.BrivoViaService_SignedIn;
        this.brivoViaService.SingleSignedIn -= this.BrivoViaService_SignedIn;

        // The close request is posted to the application dispatcher, so it runs on the UI thread
        // after this handler returns, whatever thread raised the event.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            this.RaiseRequestClose(null);
        });
    }

    private void Close()
    {
        this.RaiseRequestClose(null!);
    }

    private void SignIn()
    {
        this.RaiseRequestClose(new ContinueEditingDialogResult(true, false));
    }

    private void StartFreeTrial()
    {
        this.RaiseRequestClose(new ContinueEditingDialogResult(false, true));
    }
}
