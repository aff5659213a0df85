/*
 * Dialog view model that shows a text line with a cancel command. Subclasses can set the text and
 * override both whether cancelling is allowed and what it does.
 */
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;

namespace MiraLor.ViewModels;

public class IndeterminateProgressViewModel : DialogAware
{
    protected DelegateCommand cancelCommand;

    private string text;

    public IndeterminateProgressViewModel()
    {
        cancelCommand = new DelegateCommand(Cancel, CanExecuteCancel);
    }

    public ICommand CancelCommand => cancelCommand;

    public string Text
    {
        get => text;
        protected set => SetProperty(ref text, value);
    }

    protected virtual bool CanExecuteCancel()
    {
        return true;
    }

    protected virtual void Cancel()
    {
        // By default, cancelling asks the hosting dialog to close, passing null.
        RaiseRequestClose(null);
    }
}
