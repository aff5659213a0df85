/*
 * Window base that lets a WizardViewModel in its DataContext take part in closing. On closing, the
 * view model can cancel through a callback. A close-button click is forwarded only while a step is
 * current. After the window closes, OnDialogClosed is called. When not shown by the dialog
 * service, the window also closes itself on the view model's RequestClose.
 */
using System;
using System.ComponentModel;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs;

namespace MiraLor.Controls.Dialogs
{
    public class WizardDialogBase : TileWindow
    {
        /// <summary>
        /// Set once closing is allowed; RequestCloseHandler checks it so a request raised mid-close
        /// does not call Close again.
        /// </summary>
        private bool _isClosing;

        public WizardDialogBase()
        {
            CloseClicked += WizardDialogBase_CloseClicked;

            // Overrides of ShownByDialogService are read here, inside the base constructor.
            if (!ShownByDialogService)
            {
                DataContextChanged += WizardDialogBase_DataContextChanged;
            }

            Closed += WizardDialogBase_Closed;
        }

        private void WizardDialogBase_Closed(object sender, EventArgs e)
        {
            if (DataContext is WizardViewModel wizardViewModel)
            {
                // Unsubscribing only after a WizardViewModel is found keeps OnDialogClosed to a
                // single call.
                Closed -= WizardDialogBase_Closed;
                wizardViewModel.OnDialogClosed();
            }
        }

        protected virtual bool ShownByDialogService => false;

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DataContext is WizardViewModel wizardViewModel)
            {
                // The callback lets the view model veto the close; the base OnClosing runs only if
                // nothing cancelled it.
                wizardViewModel.OnWizardClosing(() => e.Cancel = true);
            }

            if (!e.Cancel)
            {
                _isClosing = true;
                base.OnClosing(e);
            }
        }

        private void WizardDialogBase_CloseClicked(object sender, EventArgs e)
        {
            if (DataContext is WizardViewModel { CurrentStep: not null } wizardViewModel)
            {
                wizardViewModel.OnWizardExplicitClose();
            }
        }

        private void WizardDialogBase_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is WizardViewModel oldViewModel)
            {
                // Detaching the old model stops a replaced view model from closing this window.
                oldViewModel.RequestClose -= RequestCloseHandler;
            }

            if (e.NewValue is WizardViewModel newViewModel)
            {
                newViewModel.RequestClose += RequestCloseHandler;
            }
        }

        private void RequestCloseHandler(IDialogResult dialogResult)
        {
            if (!_isClosing)
            {
                Close();
            }
        }
    }
}
