/*
 * View model for a dialog that re-authorizes an existing Gmail mail account through OAuth. Setting
 * MailAccount fills Username and AccountName. Authenticate then starts the OAuth request with
 * localized result pages, fetches the signed-in user's data, and checks that its address matches
 * the account. On success it stores the new credentials and sets DialogResult to true. Failures
 * are shown as notification dialogs, and a wrong account or missing user data restarts the flow.
 * Cancel stops the pending request through the token source that Authenticate creates.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.OAuth2;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Mail.Wpf.ViewModels
{
	public class ChangeGmailLoginViewModel : ViewModelBase
	{
		/// <summary>
		/// Localization keys for the pages returned by the OAuth response; the title is shared by
		/// the success and error pages.
		/// </summary>
		private const string responseTitleLocalizationId = "GoogleAuthResponseTitle";
		private const string responseBodyLocalizationId = "GoogleAuthResponseBody";
		private const string errorBodyLocalizationId = "GoogleAuthErrorBody";

		private string accountName;
		private bool? dialogResult;
		private IMailAccount mailAccount;
		private IOAuthService oauthService;
		private string password;
		private string username;
		private bool authorizingInProgress;
		private CancellationTokenSource cancellationTokenSource;
		private ILocalization localization;
		private ILogger logger;
		private ConnectionType connectionType;

		public INotificationDialogInteraction NotificationDialogInteraction { get; set; }

		public ChangeGmailLoginViewModel(
			IOAuthService oauthService,
			ILocalization localization,
			ILogger logger)
		{
			this.oauthService = oauthService;
			this.localization = localization;
			this.logger = logger;

			NotificationDialogInteraction = new NotificationDialogInteraction();

			// The right-hand button closes the dialog with a false result and does not cancel a
			// running authorization.
			RightButtonCommand = new RelayCommand(OnClose);
		}

		public RelayCommand RightButtonCommand { get; set; }

		public string Username
		{
			get { return username; }
			set
			{
				if (username != value)
				{
					username = value;
					RaisePropertyChanged(nameof(Username));
				}
			}
		}

		public string Password
		{
			get { return password; }
			set
			{
				if (password != value)
				{
					password = value;
					RaisePropertyChanged(nameof(Password));
				}
			}
		}

		public IMailAccount MailAccount
		{
			get { return mailAccount; }
			// The value must be non-null, because its username and address are read right away to
			// fill Username and AccountName.
			set
			{
				if (mailAccount != value)
				{
					mailAccount = value;
					Username = mailAccount.IncomingUsername;
					AccountName = mailAccount.MailAddress;
					RaisePropertyChanged(nameof(MailAccount));
				}
			}
		}

		public string AccountName
		{
			get { return accountName; }
			// Unlike the other setters, this raises change notification even when the value is
			// unchanged.
			set
			{
				accountName = value;
				RaisePropertyChanged(nameof(AccountName));
			}
		}

		/// <summary>
		/// Each call replaces the cancellation source, so Cancel only affects the most recent run.
		/// </summary>
		public async void Authenticate()
		{
			authorizingInProgress = true;
			cancellationTokenSource = new CancellationTokenSource();

			var responseTitle = localization.Localize(responseTitleLocalizationId);
			var responseBody = localization.Localize(responseBodyLocalizationId);
			var errorResponseBody = localization.Localize(errorBodyLocalizationId);
			var resultSender = new PageResponse(responseTitle, responseBody);

			var errorResultSender = new PageResponse(responseTitle, errorResponseBody);
			// The request task starts here, before the await below, so both run at the same time;
			// the localized pages are the success and error responses.
			var task = oauthService.SendAuthenticateRequest("gmail.com", resultSender.GetResponse(), errorResultSender.GetResponse(), cancellationTokenSource.Token);

			// The returned value is not used here.
			await oauthService.GetCurrentAuthorizationUrl();

			try
			{
				// If Cancel ran during the await above, this returns before waiting on the
				// request.
				if (cancellationTokenSource.IsCancellationRequested)
				{
					return;
				}

				var result = await task;
				if (result != null && result.Success)
				{
					var currentUserData = await oauthService.GetAuthPersonalData("gmail.com", result.Token);
					if (currentUserData == null)
					{
						var notification =
							new Notification
							{
								Title = localization.Localize("OSM_ErrorGettingUserDataFromGoogleTitle"),
								Content =
									localization.Localize("OSM_ErrorGettingUserDataFromGoogleMessage")
							};

						NotificationDialogInteraction.ShowDialog(notification);
						// Restarts the whole flow with a fresh cancellation source after the user
						// closes the notification; the call is not awaited.
						Authenticate();
						return;
					}

					if (!currentUserData.EmailAddress.Equals(mailAccount.MailAddress, StringComparison.OrdinalIgnoreCase))
					{
						var notification =
							new Notification
							{
								Title = localization.Localize("OSM_ErrorDifferentAccountSelectTitle"),
								Content =
									string.Format(localization.Localize("OSM_ErrorDifferentAccountSelectMessage"), mailAccount.MailAddress)
							};

						NotificationDialogInteraction.ShowDialog(notification);
						Authenticate();
						return;
					}

					// The task has already completed at this point, so task.Result is the same
					// value as result.
					mailAccount.UpdateOAuthCredentials(Username, task.Result);
					DialogResult = true;
				}
				else
				{
					var notification =
						new Notification
						{
							Title = localization.Localize("OSM_ErrorOAuthAuthorizationFailTitle"),
							Content =
								localization.Localize("OSM_ErrorOAuthAuthorizationFailMessage")
						};

					NotificationDialogInteraction.ShowDialog(notification);
				}
			}
			catch (TaskCanceledException e)
			{
				logger.LogException(e);
			}
			catch (HttpListenerException e)
			{
				logger.LogException(e);
			}
		}

		public bool? DialogResult
		{
			get { return dialogResult; }
			set
			{
				if (dialogResult != value)
				{
					dialogResult = value;
					RaisePropertyChanged(nameof(DialogResult));
				}
			}
		}

		private void OnClose()
		{
			DialogResult = false;
		}

		public ConnectionType ConnectionType
		{
			get { return connectionType; }
			set
			{
				connectionType = value;
				RaisePropertyChanged(nameof(ConnectionType));
			}
		}

		/// <summary>
		/// Authenticate must have run first, because it is what creates the token source.
		/// </summary>
		public void Cancel()
		{
			cancellationTokenSource.Cancel();
		}
	}
}
