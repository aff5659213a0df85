/*
 * Uploads a local file into a cloud folder while a modal progress dialog is shown. It builds an
 * uploader for the current user session and wraps it in an upload view model. A ProgressDialog
 * over that view model is shown, and the dialog's operation task is awaited for the resulting
 * FileResult.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Cloud
{
    internal class UploadAssistant
    {
        internal async Task<FileResult> UploadNewCloudFile(string parentId, string fileName, string mimeType, string fileToUpload)
        {
            var userId = UserSession.NewUserSession().ToString();

            var uploader = new CloudFileUploader(fileName, parentId, userId);
            var cloudFileUpVm = new CloudFileUploadViewModel(uploader, fileToUpload, mimeType);

            var result = await UploadFile(cloudFileUpVm);
            return result;
        }

        private async Task<FileResult> UploadFile(OperationViewModel cloudFileUploader)
        {
            try
            {
                var progressDialog = new ProgressDialog(cloudFileUploader);
                ((Window) progressDialog).ShowDialog();
                // ShowDialog returns only once the dialog closes, and then the operation's task is
                // awaited. The cast requires that task to be a Task<FileResult> at runtime.
                return await (Task<FileResult>)(object)progressDialog.GetOperationTask();
            }
            catch (WebException ex)
            {
                // A cancelled web request is turned into OperationCanceledException so that
                // callers can treat it as ordinary cancellation. Any other WebException is
                // rethrown unchanged.
                if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    throw new OperationCanceledException("file uploading has been canceled");
                }

                throw;
            }
        }
    }
}
