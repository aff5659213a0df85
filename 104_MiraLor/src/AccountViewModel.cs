/*
 * Base for the account panel's view models. It holds a bindable list of benefit strings, which
 * starts empty, and creates one beta-channel view model from the factory passed in. It owns that
 * view model and disposes it. Subclasses can override OnActivated and extend Dispose(bool).
 */
using QuareFen.Wpf.Windows;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor;

public abstract class AccountViewModel : BindableBase, IDisposable
{
    private IEnumerable<string> benefits;
    private IBetaChannelViewModel betaChannelViewModel;
    private bool disposed;

    public AccountViewModel(Func<IBetaChannelViewModel> betaChannelViewModel)
    {
        Benefits = Enumerable.Empty<string>();
        BetaChannelViewModel = betaChannelViewModel.Invoke();
    }

    public IEnumerable<string> Benefits
    {
        get => benefits;
        set => SetProperty(ref benefits, value);
    }

    public IBetaChannelViewModel BetaChannelViewModel
    {
        get => betaChannelViewModel;
        private set => betaChannelViewModel = value;
    }

    public virtual void OnActivated() { }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposed flag makes repeat calls dispose the beta-channel view model at most once; a
    /// call with disposing false only sets the flag.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                betaChannelViewModel?.Dispose();
            }
            disposed = true;
        }
    }
}
