/*
 * Supplies passwords for protected files by showing a PasswordBetaDialog on
 * EldaNix.Current.Dispatcher. When firstTry is false, a wrong-password warning is shown through
 * GaldeTix before the dialog. GetPassword blocks through Dispatcher.Invoke and returns the entered
 * text. The asynchronous overloads queue the same steps with BeginInvoke and deliver the text
 * through NBStringAsyncResult.SetResult.
 */
using ExcelLibInterop;

using QuareFen.Localization.Resources;

using MiraLor;

using System.Windows;

namespace Spreadsheet.Services
{
    class PasswordProvider : PasswordProviderBase
    {
        public override string GetPassword(bool firstTry)
        {
            if (!firstTry)
            {
                EldaNix.Current.Dispatcher.Invoke(() =>
                {
                    GaldeTix.Show(SharedStrings.PasswordDialog_WrongPassword,
                    SharedStrings.PasswordDialog_WrongPasswordTitle,
                    GaldeTixButton.OK, GaldeTixImage.Warning);
                });
            }

            // An empty string is returned unless the dialog ends with DialogResult true, so a
            // cancelled dialog and an empty entry both yield "".
            string password = "";
            EldaNix.Current.Dispatcher.Invoke(() =>
            {
                PasswordBetaDialog passwordDialog = new PasswordBetaDialog();
                passwordDialog.ShowDialog();

                if (passwordDialog.DialogResult.HasValue && passwordDialog.DialogResult.Value)
                {
                    password = passwordDialog.UserPassword;
                }
            });

            return password;
        }

        public override void GetPasswordAsync(bool firstTry, NBStringAsyncResult result)
        {
            GetPasswordAsync(firstTry, string.Empty, result);
        }

        public override void GetPasswordAsync(bool firstTry, string filePath, NBStringAsyncResult result)
        {
            EldaNix.Current.Dispatcher.BeginInvoke(() =>
            {
                if (!firstTry)
                {
                    GaldeTix.Show(SharedStrings.PasswordDialog_WrongPassword,
                    SharedStrings.PasswordDialog_WrongPasswordTitle,
                    GaldeTixButton.OK, GaldeTixImage.Warning);
                }

                string password = "";

                PasswordBetaDialog passwordDialog = new PasswordBetaDialog();
                passwordDialog.ShowDialog();
                if (passwordDialog.DialogResult.HasValue && passwordDialog.DialogResult.Value)
                {
                    password = passwordDialog.UserPassword;
                }

                // Called on every path, including cancel, with the password or an empty string.
                result.SetResult(password);
            });
        }
    }
}
