using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.AppMode;

namespace MiraLor.Dialogs.ViewModels
{
    /// <summary>
    /// A promotion dialog that closes itself once the user becomes premium while it is open, as
    /// AutoCloseOnPremiumWizardViewModel does for the wizards. PerformClose asks the view to close.
    /// </summary>
    public abstract class AutoCloseOnPremiumViewModel : DialogAware
    {
        private readonly IApplicationMode applicationMode;
        private bool performClose;
        private string title;

        protected AutoCloseOnPremiumViewModel(IApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode;
        }

        public bool PerformClose
        {
            get => performClose;
            protected set => SetProperty(ref performClose, value);
        }

        /// <summary>
        /// The dialog's title, as the view model words it.
        /// </summary>
        public string Title
        {
            get => title;
            protected set => SetProperty(ref title, value);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            DetachHandler();
            AttachHandler();
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();

            DetachHandler();
        }

        protected virtual void AutoClose()
        {
            RaiseRequestClose(null);
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (e.NewMode.IsPremium && !e.OldMode.IsPremium)
            {
                DetachHandler();
                AutoClose();
            }
        }

        private void AttachHandler()
        {
            WeakEventManager<IApplicationMode, ApplicationModeChangedEventArgs>.AddHandler(applicationMode, nameof(IApplicationMode.ModeChanged), ApplicationMode_ModeChanged);
        }

        private void DetachHandler()
        {
            WeakEventManager<IApplicationMode, ApplicationModeChangedEventArgs>.RemoveHandler(applicationMode, nameof(IApplicationMode.ModeChanged), ApplicationMode_ModeChanged);
        }
    }
}
