/*
 * Code-behind for a signed-in user's account panel, acting on the shared BrivoVia.Instance:
 * logging out, opening account management, changing the password and uploading a profile picture.
 * Errors reach the screen by being written to the Error property of the DataContext when it is a
 * ViewModelWithError; if it is not, they are dropped. The control switches between a home pane and
 * a password section, and the Save button stays disabled until the typed passwords pass
 * validation. After a logout, partner builds that require login force a new login and a premium
 * subscription, and shut the application down if either is refused.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.MandatorySubscription;
using MiraLor.BrivoVia.Errors;
using MiraLor.Partners;
using Telerik.Windows.Controls.Extensions;

namespace MiraLor.BrivoVia.UI
{
    public partial class UserDetailsControl : UserControl
    {
        public UserDetailsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button is disabled only while Logout is awaited and is re-enabled whether it
        /// succeeded or threw. After that, if no user is logged in and the partner requires it, the
        /// forced login flow starts; because RequestPremiumLogin is async void, it is not awaited
        /// here.
        /// </summary>
        private async void LogOutButton_Click(object sender, RoutedEventArgs e)
        {
            LogOutButton.IsEnabled = false;
            SetError(null);
            try
            {
                await BrivoVia.Instance.Logout();
            }
            catch (Exception ex)
            {
                SetError(ex);
            }

            LogOutButton.IsEnabled = true;

            // проверка лицензии, если включен функционал кастома, то профессиональная авторизация является обязательной
            if (!BrivoVia.Instance.CurrentUser.IsLogged && IsPremiumLoginRequired())
            {
                RequestPremiumLogin();
            }
        }

        /// <summary>
        /// Passing null clears the shown error.
        /// </summary>
        private void SetError(Exception ex)
        {
            var viewModel = DataContext as ViewModelWithError;
            if (viewModel != null)
            {
                viewModel.Error = ex;
            }
        }

        private async void ManageAccountButton_Click(object sender, RoutedEventArgs e)
        {
            ManageAccountButton.IsEnabled = false;

            SetError(null);
            // ManageAccount reports failure through LoginViewModel.Error, not through an
            // exception, so that error is copied into this control's view model afterwards.
            await BrivoVia.Instance.LoginViewModel.ManageAccount();
            SetError(BrivoVia.Instance.LoginViewModel.Error);

            ManageAccountButton.IsEnabled = true;
            
        }

        private void ChangePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelWithError;
            if (viewModel != null)
            {
                viewModel.Error = null;
            }
            GoToPasswordChange();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            GoToHome();
        }

        private void GoToHome()
        {
            HomePane.Visibility = Visibility.Visible;
            PasswordsSection.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The password clearing is queued at ContextIdle, so it runs after the pending
        /// higher-priority dispatcher work, including handling of the visibility switch below. Save
        /// stays disabled until OnPasswordChanged finds the new entries valid.
        /// </summary>
        private void GoToPasswordChange()
        {
            // Очищаем пароли после сериализации диалога
            Dispatcher.BeginInvoke((Action)(() =>
            {
                OldPassword.PasswordBox.Password = string.Empty;
                NewPassword.PasswordBox.Password = string.Empty;
                NewPasswordConfirm.PasswordBox.Password = string.Empty;
                SaveButton.IsEnabled = false;
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);

            HomePane.Visibility = Visibility.Collapsed;
            PasswordsSection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The whole section is disabled while the request is pending. The finally block returns to
        /// the home pane on success and on failure alike, so any error is shown there.
        /// </summary>
        private async void SetButton_Click(object sender, RoutedEventArgs e)
        {
            PasswordsSection.IsEnabled = false;

            var viewModel = DataContext as ViewModelWithError;
            if (viewModel != null)
            {
                viewModel.Error = null;
            }

            try
            {
                await BrivoVia.Instance.ChangePassword(OldPassword.PasswordBox.Password, NewPassword.PasswordBox.Password);
            }
            catch (Exception ex)
            {
                if (viewModel != null)
                {
                    viewModel.Error = ex;
                }
            }
            finally
            {
                PasswordsSection.IsEnabled = true;
                GoToHome();
            }
        }

        /// <summary>
        /// Save is enabled only when the new password is non-empty, matches its confirmation and
        /// differs from the old one. For example, old "a" with new and confirm "b" enables it,
        /// while new "a" gives the SamePassword error. When both checks fail, the second SetError
        /// overwrites the first, so SamePassword is the message shown. An empty new password with
        /// an empty confirmation shows no message but keeps Save disabled.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelWithError;
            if (viewModel != null)
            {
                viewModel.Error = null;
            }

            var bIsConfirmed = true;
            var oldp = OldPassword.PasswordBox.Password;
            var newp = NewPassword.PasswordBox.Password;
            var newconfp = NewPasswordConfirm.PasswordBox.Password;
            if (String.IsNullOrEmpty(newp))
            {
                bIsConfirmed = false;
            }

            if (!newp.Equals(newconfp))
            {
                bIsConfirmed = false;
                SetError(new ArgumentException(EldaNix.Current.Resources["PasswordMismatch"] as string));
            }

            if (oldp == newp)
            {
                bIsConfirmed = false;
                SetError(new ArgumentException(EldaNix.Current.Resources["SamePassword"] as string));
            }

            SaveButton.IsEnabled = bIsConfirmed;
        }

        /// <summary>
        /// Если включен функционал кастома (например, партнер - Evderel), то профессиональная авторизация является обязательной
        /// </summary>
        private bool IsPremiumLoginRequired()
        {
            // Only the partner name decides this; no other license setting is checked.
            return PartnerSettings.PartnerName == PartnerName.EvdeRel;
        }

        /// <summary>
        /// Both dialogs are modal, so each check reads the state left by the dialog. If no user is
        /// logged in after the login dialog, the application shuts down. A logged-in user without
        /// premium mode gets the subscription dialog, and if premium is still off, TryLogout runs
        /// before shutdown.
        /// </summary>
        private async void RequestPremiumLogin()
        {
            var loginDlg = new LoginDialog();
            loginDlg.ShowDialog();

            if (!BrivoVia.Instance.CurrentUser.IsLogged)
            {
                EldaNix.Current.Shutdown();
                return;
            }

            if (!BrivoVia.Instance.ApplicationMode.IsPremium)
            {
                var subscriptionDlg = new MandatorySubscriptionDialog();
                subscriptionDlg.ShowDialog();

                if (!BrivoVia.Instance.ApplicationMode.IsPremium)
                {
                    await BrivoVia.Instance.TryLogout();
                    EldaNix.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// The picture can be changed only for a logged-in user whose CustomProfile flag is set.
        /// </summary>
        private async void ProfilePicture_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UserInfo userInfo = BrivoVia.Instance.CurrentUser;

            if (userInfo.IsLogged
                && userInfo.CustomProfile)
            {
                var openFileDlg = new OpenFileDialog();
                openFileDlg.Filter = GetStringFromResources("AllPicturesFilter");

                if (openFileDlg.ShowDialog() == true)
                {
                    try
                    {
                        ImageSize imageSize = GetImageSize(openFileDlg.FileName);
                        // A picture larger than 400 pixels on either side is rejected. For
                        // example, 401x300 fails and 400x400 passes.
                        if (imageSize.PixelWidth > 400
                            || imageSize.PixelHeight > 400)
                        {
                            GaldeTix.Show(GetStringFromResources("ProfileImageIsTooLarge"),
                                EldaNix.ApplicationName, GaldeTixButton.OK);
                            return;
                        }

                        // The picture is re-encoded as JPEG whatever its source format, which
                        // matches the "image/jpeg" type sent below. UpdateProfileImage runs only
                        // after the save succeeds.
                        var imageAsBase64Task = ConvertImageToBase64Async(openFileDlg.FileName, ImageFormat.Jpeg);
                        string imageAsBase64 = await imageAsBase64Task;

                        await BrivoVia.Instance.SaveProfilePicture(imageAsBase64, "image/jpeg",
                            CancellationToken.None);
                        userInfo.UpdateProfileImage();
                    }
                    catch (ServerCodeErrorException serverCodeError)
                    {
                        // The catch clauses go from most to least specific: server error codes get
                        // their mapped message, network failures get the no-connection text, and
                        // anything else gets a generic failure text.
                        string messageForError = BrivoVia.Instance.GetMessageForError(serverCodeError);
                        ShowErrorMessage(messageForError);
                    }
                    catch (WebException)
                    {
                        string noConnectionError = GetStringFromResources("NoConnectionError");
                        ShowErrorMessage(noConnectionError);
                    }
                    catch (Exception)
                    {
                        string changeProfileImageError =
                            GetStringFromResources("ChangeProfileImageFailed");
                        ShowErrorMessage(changeProfileImageError);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first frame's pixel dimensions are read, and the file stream is closed when the
        /// method returns.
        /// </summary>
        private ImageSize GetImageSize(string imageFileName)
        {
            using (FileStream imageFile = File.OpenRead(imageFileName))
            {
                BitmapDecoder bitmapDecoder = BitmapDecoder.Create(imageFile,
                    BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default);

                return new ImageSize(bitmapDecoder.Frames[0].PixelWidth, bitmapDecoder.Frames[0].PixelHeight);
            }
        }

        /// <summary>
        /// Decoding and encoding run on the thread pool, so the UI thread stays free. The whole
        /// file is decoded with System.Drawing and saved to a memory stream in the requested
        /// format, then Base64-encoded.
        /// </summary>
        private Task<string> ConvertImageToBase64Async(string fileName, ImageFormat imageFormat)
        {
            return Task.Run(() =>
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(fileName))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        image.Save(m, imageFormat);
                        byte[] resizedImageBytes = m.ToArray();
                        return Convert.ToBase64String(resizedImageBytes);
                    }
                }
            });
        }

        /// <summary>
        /// Shows a modal message box owned by the main window, with the hand icon and a localized
        /// error caption.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            var caption = GetStringFromResources("ErrorTitle");

            GaldeTix.Show(EldaNix.Current.MainWindow, message, caption,
                GaldeTixButton.OK, GaldeTixImage.Hand);
        }

        private string GetStringFromResources(string messageKey)
        {
            return EldaNix.Current.Resources.LStr(messageKey);
        }

        /// <summary>
        /// Holds the pixel width and height of an image; both values are set only in the
        /// constructor.
        /// </summary>
        private struct ImageSize
        {
            public ImageSize(int pixelWidth, int pixelHeight)
            {
                PixelWidth = pixelWidth;
                PixelHeight = pixelHeight;
            }

            public int PixelHeight { get; }

            public int PixelWidth { get; }
        }
    }
}
