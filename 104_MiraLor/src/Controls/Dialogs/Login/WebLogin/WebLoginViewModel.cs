/*
 * Base for wizard steps that sign in through an external web flow. On arrival it makes sure the
 * user is logged out, then awaits an authorization code from the subclass. It exchanges the code
 * with the service for login data and passes that to the shared login handling. Each attempt's
 * cancellation source is kept in a field, so leaving the step or closing the wizard cancels it.
 * Failures are tracked, logged and shown through IsExchangeSignInFailed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Authorization.Data;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.SingleSign;
using MiraLor.AppMode.Purchases;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;

namespace MiraLor.Controls.Dialogs.Login.WebLogin;

public abstract class WebLoginViewModel : SignableViewModelBase
{
	private readonly string clickedBy;

	private CancellationTokenSource cancellationTokenSource;

	private bool isExchangeSignInFailed;

	public bool IsExchangeSignInFailed
	{
		get
		{
			return isExchangeSignInFailed;
		}
		private set
		{
			SetProperty(ref isExchangeSignInFailed, value, "IsExchangeSignInFailed");
		}
	}

	protected abstract LoginKind LoginType { get; }

	public WebLoginViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IBrivoViaService brivoVia, ILoginDataHandler loginDataHandler, ILogger logger, IPurchaseVerifier purchaseVerifier, IGA4Analytics ga4Analytics, string clickedBy, Func<ISingleSignStore> singleSignStoreFactory, IEmailConsentDialogProvider emailConsentDialogProvider, AppMode.IApplicationMode applicationMode)
		: base(stepTransition, defaultNavigateBackStep, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, singleSignStoreFactory, emailConsentDialogProvider, applicationMode)
	{
		this.clickedBy = clickedBy;
	}

	public override void OnWizardExplicitClose()
	{
		CancellLogin();
	}

	public override void OnNavigatedFrom()
	{
		CancellLogin();
	}

	public override async void OnNavigatedTo(string navigatedFrom)
	{
		// The logout is awaited before the new web login starts.
		await EnsureLogout();
		NavigateToLoginUrl();
	}

	private void CancellLogin()
	{
		// Does nothing when no attempt is running or it is already cancelled.
		if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
		{
			cancellationTokenSource.Cancel();
		}
	}

	private async void NavigateToLoginUrl()
	{
		// Clears any earlier failure so a retry starts clean.
		IsExchangeSignInFailed = false;
		AutorizationResult autorizationResult;
		CancellationTokenSource tokenSource = new CancellationTokenSource();
		// Cancellation at any stage ends quietly below without setting the failure flag, while
		// other errors set the flag and are logged.
		try
		{
			// Stores this attempt's source so CancellLogin can cancel it.
			cancellationTokenSource = tokenSource;
			autorizationResult = await ReceiveCodeAsync(tokenSource.Token);
			// The step is marked busy only after the code arrives, so it is not busy while the
			// user is in the web flow.
			IsBusy = true;
			try
			{
				LoginData loginData = await SignToBrivoVia(autorizationResult, tokenSource.Token);
				await HandleLogin(loginData, LoginType, tokenSource.Token, clickedBy);
			}
			catch (ServerCodeErrorException ex)
			{
				// Server errors are tracked with their code, then rethrown to the outer handler;
				// this catch must come before the general one, which would also match them.
				ga4Analytics.TrackLoginFailed(ex.Code.ToString(), LoginType.ToString(), clickedBy);
				throw;
			}
			catch (Exception)
			{
				ga4Analytics.TrackLoginFailed(LoginType.ToString(), clickedBy);
				throw;
			}
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception ex3)
		{
			IsExchangeSignInFailed = true;
			logger.LogError($"User failed to log in with {LoginType.ToString()}: {ex3}");
		}
		finally
		{
			IsBusy = false;
			tokenSource.Dispose();
			// The field is cleared only if it still holds this attempt's source, so a newer
			// attempt started in the meantime keeps its own.
			if (cancellationTokenSource == tokenSource)
			{
				cancellationTokenSource = null;
			}
		}
	}

	protected virtual async Task<LoginData> SignToBrivoVia(AutorizationResult autorizationResult, CancellationToken cancellationToken)
	{
		// Sends the code, redirect URI and login kind; subclasses may override this to exchange
		// the code differently.
		return await brivoViaService.Api.SignWithCode(autorizationResult.AutorizationCode, autorizationResult.RedirectUri, LoginType, cancellationToken);
	}

	protected abstract Task<AutorizationResult> ReceiveCodeAsync(CancellationToken cancellationToken);
}
