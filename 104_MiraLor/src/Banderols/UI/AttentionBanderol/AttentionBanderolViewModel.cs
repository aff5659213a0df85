/*
 * View model for a banderol that shows a message with one action button. The button's command runs
 * the action given at construction, and a null action makes the button do nothing.
 */
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.AttentionBanderol;

public class AttentionBanderolViewModel : BanderolViewModel
{
    private readonly Action action;

    public AttentionBanderolViewModel(string message, string actionButtonText, Action action)
    {
        Message = message;
        ActionButtonText = actionButtonText;
        this.action = action;
        ActionCommand = new DelegateCommand(OnAction);
    }

    public string Message { get; }

    public string ActionButtonText { get; }

    public ICommand ActionCommand { get; }

    private void OnAction()
    {
        action?.Invoke();
    }
}
