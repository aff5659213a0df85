/*
 * Adds field-level error flags and a password-box enable rule to the select-login step. The Email
 * and IdentificationFailed overrides raise a change notice for IsPasswordBoxEnabled, so the view
 * re-reads it whenever either input changes. Custom accounts log in by email and password through
 * the service API, then go through the shared login handling. Several overrides only delegate to
 * the base class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.SingleSign;
using MiraLor.AppMode.Purchases;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Login.SelectLogin;

public class SelectLoginViewModelUpdate2023 : SelectLoginViewModel
{
	private readonly string clickedBy;

	private bool isAccountIdInvalid;

	private bool invalidEmailOrPassword;

	public SocialButtonsControlViewModel SocialButtonsViewModel { get; }

	public override bool IdentificationFailed
	{
		get
		{
			return base.IdentificationFailed;
		}
		protected set
		{
			base.IdentificationFailed = value;
			RaisePropertyChanged("IsPasswordBoxEnabled");
		}
	}

	public override string Email
	{
		get
		{
			return base.Email;
		}
		set
		{
			base.Email = value;
			RaisePropertyChanged("IsPasswordBoxEnabled");
		}
	}

	public bool IsPasswordBoxEnabled
	{
		get
		{
			// After a failed identification the box is disabled. With a blank email it is enabled;
			// otherwise it follows whether Continue can run. For example, a non-blank email with
			// Continue unavailable gives false.
			if (!IdentificationFailed)
			{
				if (!string.IsNullOrWhiteSpace(Email))
				{
					return ContinueCommand.CanExecute(null);
				}
				return true;
			}
			return false;
		}
	}

	public bool IsAccountIdInvalid
	{
		get
		{
			return isAccountIdInvalid;
		}
		set
		{
			SetProperty(ref isAccountIdInvalid, value, "IsAccountIdInvalid");
		}
	}

	public bool InvalidEmailOrPassword
	{
		get
		{
			return invalidEmailOrPassword;
		}
		set
		{
			SetProperty(ref invalidEmailOrPassword, value, "InvalidEmailOrPassword");
		}
	}

	public ICommand CheckAccountIdCommand { get; }

	public ICommand ResetErrorsCommand { get; }

	public SelectLoginViewModelUpdate2023(IStepTransition stepTransition, string defaultNavigateBackStep, IBrivoViaService brivoVia, ILoginDataHandler loginDataHandler, ILogger logger, IPurchaseVerifier purchaseVerifier, IGA4Analytics ga4Analytics, string clickedBy, Func<ISingleSignStore> singleSignStoreFactory, IEmailConsentDialogProvider emailConsentDialogProvider, AppMode.IApplicationMode applicationMode)
		: base(stepTransition, defaultNavigateBackStep, brivoVia, loginDataHandler, logger, purchaseVerifier, ga4Analytics, clickedBy, singleSignStoreFactory, emailConsentDialogProvider, applicationMode)
	{
		SocialButtonsViewModel = new SocialButtonsControlViewModel(stepTransition);
		CheckAccountIdCommand = new DelegateCommand(CheckAccountId);
		ResetErrorsCommand = new DelegateCommand(ResetErrors);
		this.clickedBy = clickedBy;
	}

	protected override async Task HandleCustomAccount(string password)
	{
		// This is set before the login call, so it stays true even if the login throws.
		HasCustomAccount = true;
		LoginData loginData = await brivoViaService.Api.Login(Email, password, CancellationToken.None);
		// Login uses the clickedBy value captured by this class, with email as the login kind.
		await HandleLogin(loginData, LoginKind.email, CancellationToken.None, clickedBy);
	}

	protected override void Continue(IPasswordFeed passwordFeed)
	{
		// Clears the account-id flag before the base continue runs.
		IsAccountIdInvalid = false;
		base.Continue(passwordFeed);
	}

	protected override void CreateAccount()
	{
		base.CreateAccount();
	}

	protected override void ForgottenPassword()
	{
		base.ForgottenPassword();
	}

	protected override void ShowPrivacyPolicy()
	{
		base.ShowPrivacyPolicy();
	}

	protected override void HandlePasswordDoesNotMatch()
	{
		base.HandlePasswordDoesNotMatch();
		// The combined email-or-password flag is raised after the base handling runs.
		InvalidEmailOrPassword = true;
	}

	private void CheckAccountId()
	{
		// Any non-blank entry is flagged without checking its content; a blank field clears the
		// flag.
		IsAccountIdInvalid = !string.IsNullOrWhiteSpace(Email);
	}

	private void ResetErrors()
	{
		// Clears the general message and both field flags together.
		ErrorMessage = null;
		IsAccountIdInvalid = false;
		InvalidEmailOrPassword = false;
	}
}
