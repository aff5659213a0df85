/*
 * Opens the cloud folder that holds a file in the browser. On command, it fetches the file's
 * details using the signed-in user's account and token, loads user data, builds a drive URL from
 * the parent folder's key, and hands that URL to the shell. Failures become dialogs: server code
 * errors show their localized message, an unavailable server shows the no-connection text, and
 * anything else shows a generic error.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.Info;

/// <summary>
/// Location entry for a cloud file; Account and FileKey name the file itself, while the signed-in
/// user's credentials come from brivoVia at click time.
/// </summary>
public class CloudFileLocationViewModel : LocationViewModel
{
    private readonly MiraLor.DialogServices.CommonDialogService dialogService;
    private IOfficeSuiteUrlBuilder officeSuiteUrlBuilder;
    private IBrivoViaService brivoVia;
    private IUserDataLoader userDataLoader;

    public CloudFileLocationViewModel(string account, string fileKey, IOfficeSuiteUrlBuilder officeSuiteUrlBuilder, IBrivoViaService brivoVia, IUserDataLoader userDataLoader)
    {
        IsCloudFile = true;
        Account = account;
        FileKey = fileKey;
        this.officeSuiteUrlBuilder = officeSuiteUrlBuilder;
        this.brivoVia = brivoVia;
        this.userDataLoader = userDataLoader;
        OpenLocationCommand = new DelegateCommand(OpenLocation);
        dialogService = new MiraLor.DialogServices.CommonDialogService();
    }

    public string Account { get; private set; }
    public string FileKey { get; private set; }
    public ICommand OpenLocationCommand { get; }

    /// <summary>
    /// Bound to a DelegateCommand, so it runs as async void; every exception must be caught here,
    /// because one escaping an async void method would not return to the caller.
    /// </summary>
    private async void OpenLocation()
    {
        try
        {
            var user = brivoVia.User;
            // The signed-in user's account and token authenticate the call, and Account with
            // FileKey select the target file.
            var file = await brivoVia.Api.FileDetails(user.Account, user.Token, Account, FileKey, CancellationToken.None);
            var userData = await userDataLoader.LoadAsync(CancellationToken.None);
            // The URL is built from the parent's key, so the browser shows the containing folder
            // rather than the file.
            var url = officeSuiteUrlBuilder.BuildBrowserDriveUrl(file.Parent.Key, userData);
            // UseShellExecute lets the system open the URL with its default handler instead of
            // treating it as an executable path.
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
        }
        catch (ServerCodeErrorException e)
        {
            var errorMessage = e.GetLocalizedErrorMessage();
            ShowErrorMessage(errorMessage);
        }
        catch (ServerUnavailableException)
        {
            var errorMessage = SharedStrings.NoConnectionError;
            ShowErrorMessage(errorMessage);
        }
        catch (Exception)
        {
            // Reached only by exceptions that are neither server code errors nor
            // server-unavailable errors, since the more specific catches come first.
            dialogService.ShowGenericError();
        }
    }

    private void ShowErrorMessage(string message)
    {
        var title = SharedStrings.ErrorTitle;
        GaldeTix.Show(EldaNix.Current.MainWindow, message, title, GaldeTixButton.OK, GaldeTixImage.Hand);
    }
}
