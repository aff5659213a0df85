/*
 * Extends the create-account step with per-field validation flags the view can bind to. The email
 * and full-name checks run through commands, and each check first clears the general error
 * message. Reset commands clear a single field flag. Before sign-up both flags are cleared, and
 * the rest of sign-up, tracking and sign-in is left to the base class.
 */
using System;
using System.Windows.Input;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.EmailConsent;
using MiraLor.Utils;
using Prism.Commands;
using OfficeSuite.BrivoVia.Data;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.SingleSign;
using MiraLor.AppMode.Purchases;
using QuareFen.BrivoVia;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.Login.CreateAccount;

public class CreateAccountViewModelUpdate2023 : CreateAccountViewModel
{
	private bool isEmailInvalid;

	private bool isFullNameEmpty;

	public SocialButtonsControlViewModel SocialButtonsViewModel { get; }

	public bool IsEmailInvalid
	{
		get
		{
			return isEmailInvalid;
		}
		set
		{
			SetProperty(ref isEmailInvalid, value, "IsEmailInvalid");
		}
	}

	public bool IsFullNameEmpty
	{
		get
		{
			return isFullNameEmpty;
		}
		set
		{
			SetProperty(ref isFullNameEmpty, value, "IsFullNameEmpty");
		}
	}

	public ICommand CheckEmailCommand { get; }

	public ICommand CheckFullNameCommand { get; }

	public ICommand ResetFullNameErrorCommand { get; }

	public ICommand ResetEmailErrorCommand { get; }

	public ICommand ShowPrivacyPolicyCommand { get; }

	public CreateAccountViewModelUpdate2023(IStepTransition stepTransition, string defaultNavigateBackStep, IBrivoViaService brivoViaService, ILoginDataHandler loginDataHandler, ILogger logger, IPurchaseVerifier purchaseVerifier, IGA4Analytics ga4Analytics, BrivoViaAppInfo appInfo, Func<ISingleSignStore> singleSignStoreFactory, IEmailConsentDialogProvider emailConsentDialogProvider, string clickedBy, AppMode.IApplicationMode applicationMode, string description = "")
		: base(stepTransition, defaultNavigateBackStep, brivoViaService, loginDataHandler, logger, purchaseVerifier, ga4Analytics, appInfo, singleSignStoreFactory, emailConsentDialogProvider, clickedBy, applicationMode, description)
	{
		// The social sign-in buttons get the same step transition as this step.
		SocialButtonsViewModel = new SocialButtonsControlViewModel(stepTransition);
		CheckEmailCommand = new DelegateCommand(CheckEmail);
		CheckFullNameCommand = new DelegateCommand(CheckFullName);
		ResetFullNameErrorCommand = new DelegateCommand(ResetFullNameError);
		ResetEmailErrorCommand = new DelegateCommand(ResetEmailError);
		ShowPrivacyPolicyCommand = new DelegateCommand(ShowPrivacyPolicy);
	}

	protected override void SignUp(IPasswordFeed passwordFeed)
	{
		// Clears both field flags before the base sign-up so flags from an earlier attempt are not
		// shown next to the new result.
		IsEmailInvalid = false;
		IsFullNameEmpty = false;
		base.SignUp(passwordFeed);
	}

	protected override void TrackSignUp()
	{
		base.TrackSignUp();
	}

	protected override void SignInNow()
	{
		base.SignInNow();
	}

	private void CheckEmail()
	{
		ErrorMessage = null;
		// A blank or whitespace-only email leaves the flag false; only non-blank text that fails
		// the well-formed check sets it.
		IsEmailInvalid = !string.IsNullOrWhiteSpace(Email) && !EmailAddress.IsWellFormed(Email);
		// When the email is flagged, the email-specific message is cleared so only the flag shows;
		// otherwise the existing message is kept.
		ErrorMessageEmail = (IsEmailInvalid ? null : ErrorMessageEmail);
	}

	private void CheckFullName()
	{
		ErrorMessage = null;
		// IsNullOrEmpty means a name of only spaces counts as filled, unlike the whitespace-aware
		// email check above.
		IsFullNameEmpty = string.IsNullOrEmpty(FullName);
	}

	private void ResetEmailError()
	{
		ErrorMessage = null;
		IsEmailInvalid = false;
	}

	private void ResetFullNameError()
	{
		ErrorMessage = null;
		IsFullNameEmpty = false;
	}

	private void ShowPrivacyPolicy()
	{
		try
		{
			// Any exception while opening the link is swallowed so the dialog stays usable.
			UriUtils.OpenSafe("https://www.vendor.example/account-privacy-policy");
		}
		catch
		{
		}
	}
}
