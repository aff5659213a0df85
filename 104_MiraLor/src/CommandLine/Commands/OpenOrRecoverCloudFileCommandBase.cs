/*
 * Startup command that opens a cloud drive file once the signed-in service user matches the file's
 * account, logging in first if needed. Login is tried with the file's exchange code or through a
 * dialog, repeating until the accounts match or the dialog closes. Opening prefers a locally
 * synced copy whose head revision equals the server's, else opens from the cloud; TryOpen is
 * virtual and may be overridden.
 */
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.FileOpening;
using OfficeSuite.BrivoVia.Contracts;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MiraLor.CommandLine.Commands
{
    public class OpenOrRecoverCloudFileCommandBase : IStartupCommand
    {
        protected MSWindow window;
        private readonly IDialogsService dialogsService;
        private readonly IBrivoViaService brivoViaService;
        private readonly ITelreZoIntegration  telreZoIntegration;
        private DriveFile driveFile;
        /// <summary>
        /// The login dialog's close callback sets this field, and nothing resets it; once true it
        /// ends the TryLogIn loop even if no matching account is signed in.
        /// </summary>
        private bool loginClosed;

        public OpenOrRecoverCloudFileCommandBase(DriveFile driveFile, MSWindow window, IDialogsService dialogsService, IBrivoViaService brivoViaService, ITelreZoIntegration telreZoIntegration)
        {
            this.driveFile = driveFile;
            this.window = window;
            this.dialogsService = dialogsService;
            this.brivoViaService = brivoViaService;
            this.telreZoIntegration = telreZoIntegration;
        }

        public async Task Execute()
        {
            var canOpen = brivoViaService.User.IsSame(driveFile.Account);
            if (!canOpen)
            {
                canOpen = await TryLogIn();
            }
            if (canOpen)
            {
                await TryOpen();
            }
        }

        protected virtual async Task TryOpen()
        {
            var ct = CancellationToken.None;
            var syncedFile = await telreZoIntegration.TryGetSyncedFileByKey(driveFile.FileId.Account, driveFile.FileId.Key, ct);
            // If no synced copy is found, or its head revision differs from the server's, control
            // falls through to the cloud open below.
            if (syncedFile.IsSuccess)
            {
                var serverFile = await brivoViaService.Api.FileDetails(brivoViaService.User.Account, brivoViaService.User.Token,
                    driveFile.FileId.Account, driveFile.FileId.Key, ct);
                if (syncedFile.Response.HeadRevision == serverFile.HeadRevision)
                {
                    await window.OpenOrRecoverLocalFile(syncedFile.Response.Path, syncedFile.Response, true);
                    return;
                }
            }
            await window.OpenOrRecoverCloudFile(driveFile, null);
        }


        private async Task<bool> TryLogIn()
        {


            // Each pass works like this: a signed-in but different user gets the correct-account
            // prompt and the login dialog, and a signed-out user without an exchange code gets a
            // prompt and the loop stops. Otherwise the exchange code is tried, falling back to the
            // prompt and dialog if it throws. For example, an exchange code that signs in another
            // account leaves IsSame false, so the next pass takes the signed-in branch.
            do
            {
                if (brivoViaService.User.IsLogged)
                {
                    ShowCorrectLogInPrompt();
                    StartLogIn();
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(driveFile.XchangeCode))
                    {
                        ShowLogInPrompt();
                        break;
                    }
                    else
                    {
                        try
                        {
                            await brivoViaService.LogInWithExchangeCode(driveFile.XchangeCode, driveFile.Account);
                        }
                        catch (Exception)
                        {
                            ShowLogInPrompt();
                            StartLogIn();
                        }
                    }
                }
            } while (!brivoViaService.User.IsSame(driveFile.Account) && !loginClosed);

            // The account is checked again here because the loop can also end through the break or
            // a closed dialog without a match.
            return brivoViaService.User.IsSame(driveFile.Account);
        }

        private void ShowCorrectLogInPrompt()
        {
            GaldeTix.Show(SharedStrings.LoginWithCorrectAccount,
                     EldaNix.ApplicationName,
                     GaldeTixButton.OK, GaldeTixImage.Asterisk, null);
        }
        private void ShowLogInPrompt()
        {
            GaldeTix.Show(SharedStrings.LoginToAccessDriveFile,
                     EldaNix.ApplicationName,
                     GaldeTixButton.OK, GaldeTixImage.Asterisk, null);
        }

        private void StartLogIn()
        {
            var parameters = new LoginDialogParameters("MSDrive");
            dialogsService.ShowLoginDialog(parameters, () => { loginClosed = true; });
        }
    }
}
