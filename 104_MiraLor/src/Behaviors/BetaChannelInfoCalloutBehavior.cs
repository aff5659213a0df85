/*
 * Replaces the inherited callout with a WhatsNewCalloutViewModel whose confirm button opens the
 * hosting window's file menu at "Account". A bound boolean can also tear the callout down. The
 * confirm handler is attached when the view model is created. It is removed after the first
 * confirm, or when ShowBetaChannelInfoCallout turns false, so later confirms do not reopen the
 * menu.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls.Behaviors;
using QuareFen.Wpf.Controls.Callouts;

namespace MiraLor.Behaviors
{
    public class BetaChannelInfoCalloutBehavior : InfoCalloutBehavior
    {
        public static readonly DependencyProperty ShowBetaChannelInfoCalloutProperty =
            DependencyProperty.Register("ShowBetaChannelInfoCallout", typeof(bool), typeof(BetaChannelInfoCalloutBehavior), new PropertyMetadata(false, OnShowBetaChannelInfoCalloutChanged));

        protected override CalloutViewModel CreateCalloutViewModel()
        {
            // Title, Text and HelpUrl are assigned once here from the behavior's current values.
            WhatsNewCalloutViewModel viewModel = new WhatsNewCalloutViewModel(logger, PopupId, loginDataProvider)
            {
                Title = Title,
                Text = Text,
                HelpUrl = HelpUrl,
            };

            viewModel.ConfirmClicked += ViewModel_ConfirmClicked;

            return viewModel;
        }

        public bool ShowBetaChannelInfoCallout
        {
            get { return (bool)GetValue(ShowBetaChannelInfoCalloutProperty); }
            set { SetValue(ShowBetaChannelInfoCalloutProperty, value); }
        }

        private static void OnShowBetaChannelInfoCalloutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool value)
            {
                // Only a change to false acts: it removes the popup and detaches the confirm
                // handler. A change to true does nothing in this callback.
                if (value == false)
                {
                    if (d is BetaChannelInfoCalloutBehavior behavior)
                    {
                        behavior.RemovePopup();
                        ((WhatsNewCalloutViewModel)behavior.CalloutViewModel).ConfirmClicked -= behavior.ViewModel_ConfirmClicked;
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes before opening the menu, so the file menu opens at most once per created
        /// view model.
        /// </summary>
        private void ViewModel_ConfirmClicked(object sender, EventArgs e)
        {
            ((WhatsNewCalloutViewModel)CalloutViewModel).ConfirmClicked -= ViewModel_ConfirmClicked;

            // Only an MSWindow host can open the file menu; in any other window the confirm click
            // just detaches the handler.
            if (Window.GetWindow(AssociatedObject) is MSWindow window)
            {
                window.ShowFileMenu(true, "Account");
            }
        }
    }
}
