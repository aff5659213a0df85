/*
 * Exposes three commands, one for each social sign-in button. Each command hands a fixed state
 * name to the injected step transition, and no other state is kept.
 */
namespace MiraLor.Controls.Dialogs.Login;

using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Input;

public class SocialButtonsControlViewModel : BindableBase
{
    private readonly IStepTransition stepTransition;

    public SocialButtonsControlViewModel(IStepTransition stepTransition)
    {
        this.stepTransition = stepTransition;
        FacebookLoginCommand = new DelegateCommand(FacebookLogin);
        GoogleLoginCommand = new DelegateCommand(GoogleLogin);
        AppleLoginCommand = new DelegateCommand(AppleLogin);
    }

    public ICommand FacebookLoginCommand { get; }

    public ICommand GoogleLoginCommand { get; }

    public ICommand AppleLoginCommand { get; }

    private void GoogleLogin()
    {
        // State names are passed as literal strings, and nothing here checks that the step
        // transition knows them.
        stepTransition.GoToState("GoogleLogin");
    }

    private void FacebookLogin()
    {
        stepTransition.GoToState("FacebookLogin");
    }

    private void AppleLogin()
    {
        stepTransition.GoToState("AppleLogin");
    }
}
