/*
 * A wizard step for an invalid one-off edition. Navigation arguments supply the previous edition,
 * which the injected plan details turn into a plan name and later into download and plans links.
 * Both buttons are disabled while busy and open their link, ignoring failures.
 */
using System.Windows.Input;
using QuareFen.Account.Product;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Login.OneOff;

public class InvalidOneOffViewModel : WizardStepViewModel
{
	private readonly IOneOffPlans oneOffDetails;

	private string previousOneOff;

	public override string Id => "InvalidOneOff";

	public string Message { get; }

	public string PlanName { get; private set; }

	public ICommand DownloadCommand { get; private set; }

	public ICommand SeePlansCommand { get; private set; }

	public InvalidOneOffViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string message, IOneOffPlans oneOffDetails)
		: base(stepTransition, defaultNavigateBackStep)
	{
		// ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so both buttons are
		// disabled while a link is opening.
		DownloadCommand = new DelegateCommand(Download, () => !IsBusy).ObservesProperty(() => IsBusy);
		SeePlansCommand = new DelegateCommand(SeePlans, () => !IsBusy).ObservesProperty(() => IsBusy);
		Message = message;
		this.oneOffDetails = oneOffDetails;
	}

	public override void OnNavigatedTo(string navigateFrom, ITransitionArguments transitionArguments)
	{
		// Any other argument type leaves the edition and plan name unchanged, so the commands then
		// use the earlier edition or null.
		if ((object)transitionArguments is InvalidOneOffArguments invalidOneOffArguments)
		{
			previousOneOff = invalidOneOffArguments.PreviousOneOffEdition;
			PlanName = oneOffDetails.GetPlanName(previousOneOff);
		}
	}

	private void Download()
	{
		IsBusy = true;
		string downloadUrl = oneOffDetails.GetDownloadUrl(previousOneOff);
		try
		{
			UriUtils.OpenSafe(downloadUrl);
		}
		catch
		{
		}
		finally
		{
			// Resetting in finally re-enables the buttons even if opening the link throws.
			IsBusy = false;
		}
	}

	private void SeePlans()
	{
		IsBusy = true;
		string plansUrl = oneOffDetails.GetPlansUrl(previousOneOff);
		try
		{
			UriUtils.OpenSafe(plansUrl);
		}
		catch
		{
		}
		finally
		{
			IsBusy = false;
		}
	}
}
