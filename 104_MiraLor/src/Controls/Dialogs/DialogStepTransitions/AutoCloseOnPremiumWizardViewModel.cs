/*
 * A base wizard view model that closes itself when the application moves from a non-premium to a
 * premium mode. Opening the dialog subscribes to the mode-change event through a weak event
 * manager, and closing it, or the automatic close, unsubscribes, so an open dialog holds the
 * handler at most once.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.AppMode;
using System.Windows;

namespace MiraLor.Controls.Dialogs.DialogStepTransitions
{
    public abstract class AutoCloseOnPremiumWizardViewModel : WizardViewModel
    {
        private readonly IApplicationMode applicationMode;

        public AutoCloseOnPremiumWizardViewModel(IApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode;
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Removing before adding keeps a repeated open call from registering the handler
            // twice.
            DettachHandler();
            AttachHandler();
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();

            DettachHandler();
        }

        protected virtual void AutoClose()
        {
            OnRequestClose(null);
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            // Only the non-premium to premium step closes the dialog; a change between two premium
            // modes or a downgrade leaves it open.
            if (e.NewMode.IsPremium && !e.OldMode.IsPremium)
            {
                // Unsubscribing first keeps a later mode change from raising a second close
                // request.
                DettachHandler();
                AutoClose();
            }
        }

        private void AttachHandler()
        {
            // The weak subscription lets the view model be collected even if it is never detached.
            WeakEventManager<IApplicationMode, ApplicationModeChangedEventArgs>.AddHandler(applicationMode, nameof(IApplicationMode.ModeChanged), ApplicationMode_ModeChanged);
        }

        private void DettachHandler()
        {
            WeakEventManager<IApplicationMode, ApplicationModeChangedEventArgs>.RemoveHandler(applicationMode, nameof(IApplicationMode.ModeChanged), ApplicationMode_ModeChanged);
        }
    }
}
