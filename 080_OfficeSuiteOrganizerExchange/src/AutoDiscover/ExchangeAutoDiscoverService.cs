/*
 * Finds an Exchange Web Services endpoint for a mailbox and checks whether a given server reports
 * major version 15 or later. Both methods configure one lazily created ExchangeService, so each
 * call replaces the certificate callback and credentials left by the previous call, and
 * CheckServerVersion also replaces its URL. AutoDiscoverAsync discovers the URL, then reads a user
 * setting through a separate autodiscover client. It maps success, cancellation, authentication
 * failure and certificate failure to an AutoDiscoverResult, and any other exception reaches the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Exchange.Helpers;

namespace OfficeSuite.Organizer.Exchange.AutoDiscover
{
	internal class ExchangeAutoDiscoverService : IExchangeAutoDiscoverService
	{
		private readonly Framework.ILogger logger;

		private Lazy<ExchangeService> exchangeServiceLazy =
			new(() => new ExchangeService(ExchangeVersion.Exchange2013, TimeZoneInfo.Utc, new EwsHttpWebRequestFactory()));

		public ExchangeAutoDiscoverService(Framework.ILogger logger)
		{
			this.logger = logger;
		}

		private ExchangeService ExchangeService => exchangeServiceLazy.Value;

		public Task<AutoDiscoverResult> AutoDiscoverAsync(string username, string password, bool isOauth, IEnumerable<string> ignoredCertificates,
			CancellationToken cancellationToken)
		{
			var autoDiscoverResult = AutoDiscoverResult.CreateFailed("");
			// The 10-second timeout source is linked with the caller token, and the requests below
			// are given the linked token.
			using var autoCancellation = new CancellationTokenSource(TimeSpan.FromSeconds(10));
			using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(autoCancellation.Token, cancellationToken);

			// A new validator is built per call from the ignored list. Both services use its
			// callback, and the certificate-failure branch reports its CertificateInfo.
			var certificateValidator = new CertificateValidator(ignoredCertificates);

			try
			{
				logger.LogInfo($"ExchangeAutoDiscoverService.AutoDiscoverAsync: running for username:{username}.");

				ExchangeService.ServerCertificateValidationCallback = certificateValidator.ServerCertificateValidationCallback;

				if (isOauth)
				{
					ExchangeService.Credentials = new OAuthCredentials(password);
				}
				else
				{
					ExchangeService.Credentials = new NetworkCredential(username, password);
				}
				// Autodiscovery sets ExchangeService.Url and blocks the thread while it runs; the
				// success result reads that URL, so this call has to come first.
				ExchangeService.AutodiscoverUrl(username, linkedCancellationTokenSource.Token);

				var autodiscoverService = new AutodiscoverService(ExchangeService);
				autodiscoverService.ServerCertificateValidationCallback = certificateValidator.ServerCertificateValidationCallback;
				autodiscoverService.Credentials = ExchangeService.Credentials;
				
				string primarySmtpAddress = null;
				// Only the display-name setting is requested; with a null response, the second
				// value passed to CreateSuccessful stays null.
				var response = autodiscoverService.GetUserSettings(username, linkedCancellationTokenSource.Token, UserSettingName.UserDisplayName);
				if (response != null)
					primarySmtpAddress = (string)response.Settings[UserSettingName.UserDisplayName];
				
				autoDiscoverResult = AutoDiscoverResult.CreateSuccessful(ExchangeService.Url.ToString(), primarySmtpAddress);
			}
			catch (OperationCanceledException)
			{
				// Both the caller's cancellation and the 10-second timeout end here with a
				// cancelled result, but only the timeout is logged.
				autoDiscoverResult = AutoDiscoverResult.CreateCancelled();
				if (autoCancellation.Token.IsCancellationRequested)
				{
					logger.LogInfo("ExchangeAutoDiscoverService.AutoDiscoverAsync: cancelled by timeout.");
				}
			}
			catch (ServiceRequestException ex) when (ServiceExceptionHelper.IsAuhtenticationFailed(ex))
			{
				autoDiscoverResult = AutoDiscoverResult.CreateFailed(ex.Message, null, true);
			}
			catch (ServiceRequestException ex) when (ServiceExceptionHelper.IsCertificateValidationFailed(ex))
			{
				autoDiscoverResult = AutoDiscoverResult.CreateFailed(ex.Message, certificateValidator.CertificateInfo, false);
				logger.LogInfo($"ExchangeAutoDiscoverService.AutoDiscoverAsync: failed - Untrusted Certificate: {ex.Message}");
			}

			return System.Threading.Tasks.Task.FromResult(autoDiscoverResult);
		}

		/// <summary>
		/// Always uses NetworkCredential, never OAuth. A malformed serverAddress makes the Uri
		/// constructor throw outside the try block, so that exception reaches the caller instead of
		/// giving false.
		/// </summary>
		public bool CheckServerVersion(string serverAddress, string username, string password, IEnumerable<string> ignoredCertificates,
			CancellationToken cancellationToken)
		{
			var certificateValidator = new CertificateValidator(ignoredCertificates);

			ExchangeService.ServerCertificateValidationCallback = certificateValidator.ServerCertificateValidationCallback;
			ExchangeService.Url = new Uri(serverAddress);
			ExchangeService.Credentials = new NetworkCredential(username, password);

			var serverHasValidVersion = false;
			try
			{
				// Any operation to force binding to server
				Folder.Bind(ExchangeService, WellKnownFolderName.MsgFolderRoot, cancellationToken);
				// ServerInfo is read after the bind's reply: major version 14 gives false and 15
				// or higher gives true. Any exception, cancellation included, leaves the result
				// false.
				if (ExchangeService.ServerInfo.MajorVersion >= 15)
					serverHasValidVersion = true;
			}
			catch (Exception ex)
			{
				logger.LogInfo($"ExchangeAutoDiscoverService.CheckServerVersion failed: {ex.Message}");
			}
			return serverHasValidVersion;
		}
	}
}
