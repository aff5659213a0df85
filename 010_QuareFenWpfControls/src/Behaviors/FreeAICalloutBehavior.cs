/*
 * Shows an information callout once, never on attach but only after one of two one-shot timers
 * fires, if the state stored under the "FreeAICallout" key is not yet Seen. A 120-second idle
 * timer starts in the constructor and restarts on each AI element click. Each AI dialog action
 * event starts a separate 5-second timer. Whichever timer fires first records analytics, removes
 * both triggers and queues ShowCallout on the UI dispatcher. Closing the callout saves Seen for
 * PopupId.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Timers;
using Timer = System.Timers.Timer;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

using Prism.Events;

using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.PubSubEvents;
using QuareFen.Wpf.Controls.Popups.Abstractions;
using QuareFen.Wpf.Controls.Popups.Helpers;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class FreeAICalloutBehavior : PendingCalloutBehavior
    {
        /// <summary>
        /// Idle delay in milliseconds: 120000 ms is two minutes.
        /// </summary>
        private const int FreeAIPopupTimeout = 120000;

        private Timer aiElementsIdleTimer;
        private Timer aiAnnouncementDialogClickTimer;

        protected readonly IPopupSettingsService infoPopupSettingsService;
        private readonly IEventAggregator eventAggregator;
        private readonly IAIAnnouncementSettingsService aIAnnouncementSettingsService;
        private readonly IAIAnnouncementPopupAnalytics analytics;

        static FreeAICalloutBehavior()
        {
            // Needs Application.Current to exist when the type is first used; the `as` cast gives
            // null if the resource is missing or not a Style.
            var style = Application.Current.Resources["InfoCalloutStyle"] as Style;
            CalloutBehavior.CalloutStyleProperty.OverrideMetadata(typeof(FreeAICalloutBehavior),
                new PropertyMetadata(style));
        }

        /// <summary>
        /// Parameterless form for XAML, resolving every dependency through the service locator.
        /// </summary>
        public FreeAICalloutBehavior() : this(
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IPendingPopupService>(),
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IPopupSettingsService>(),
            CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>(),
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>(),
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IAIAnnouncementSettingsService>(),
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IAIAnnouncementPopupAnalytics>())
        {
        }

        public FreeAICalloutBehavior(IPendingPopupService pendingPopupService, 
                                     IPopupSettingsService popupSettingsService, 
                                     ILogger logger,
                                     IEventAggregator eventAggregator,
                                     IAIAnnouncementSettingsService aIAnnouncementSettingsService,
                                     IAIAnnouncementPopupAnalytics analytics)
            : base(pendingPopupService, logger)
        {
            this.infoPopupSettingsService = popupSettingsService;
            this.eventAggregator = eventAggregator;
            this.aIAnnouncementSettingsService = aIAnnouncementSettingsService;
            this.analytics = analytics;

            // The base class must not show the callout on attach, because only the timers below
            // trigger it.
            ShowOnAttached = false;

            // Once the state is Seen, nothing is subscribed and no timer starts, so this behavior
            // never shows the callout again.
            if (infoPopupSettingsService.ReadPopupState("FreeAICallout") != InfoPopupState.Seen)
            {
                aIAnnouncementSettingsService.AIElementClicked += AIAnnouncementSettingsService_AIElementClicked;

                eventAggregator.GetEvent<AIFreeDialogActionTakenEvent>().Subscribe(AIFreeDialogActionTaken);

                // AutoReset false makes the timer fire only once.
                aiElementsIdleTimer = new Timer(FreeAIPopupTimeout) { AutoReset = false };
                aiElementsIdleTimer.Elapsed += ClickTimer_Elapsed;
                aiElementsIdleTimer.Start();
            }
        }

        private void AIAnnouncementSettingsService_AIElementClicked(object sender, EventArgs e)
        {
            // Stopping then starting restarts the full countdown: a click at 100 s moves the show
            // time from 120 s to 220 s.
            aiElementsIdleTimer.Stop();
            aiElementsIdleTimer.Start();
        }

        public string Title { get; set; }

        public string Text { get; set; }

        protected override CalloutViewModel CreateCalloutViewModel()
        {
            // Detaches from the previous view model so its Closed event no longer reaches this
            // behavior.
            if (CalloutViewModel != null)
            {
                CalloutViewModel.Closed -= CalloutViewModel_Closed;
            }

            var calloutViewModel = new SimpleCalloutViewModel(PopupId) { Title = Title, Text = Text };
            calloutViewModel.Closed += CalloutViewModel_Closed;
            return calloutViewModel;
        }

        private void AIFreeDialogActionTaken()
        {
            // A new one-shot timer shows the callout 5 seconds after the dialog action.
            aiAnnouncementDialogClickTimer = new Timer(5000) { AutoReset = false };
            aiAnnouncementDialogClickTimer.Elapsed += AiFreeDialogClickTimer_Elapsed;
            aiAnnouncementDialogClickTimer.Start();
        }

        private void CalloutViewModel_Closed(object sender, EventArgs e)
        {
            // Detaches first so the seen state is saved once per view model.
            CalloutViewModel.Closed -= CalloutViewModel_Closed;
            // The save task is handed to Forget with the logger rather than awaited.
            infoPopupSettingsService.SavePopupState(PopupId, InfoPopupState.Seen).Forget(logger);
        }

        private void ClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // "auto" marks the path where the idle timer fired.
            analytics.TrackAIPromoFlyoutShown("auto");
            UnsubscribeFromEvents();
            // Elapsed runs on a thread-pool thread, so ShowCallout is marshalled to the UI
            // dispatcher and runs once higher-priority work is done.
            Dispatcher.InvokeAsync<Task>(ShowCallout, DispatcherPriority.ApplicationIdle);
        }

        private void AiFreeDialogClickTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // "promo_click" marks the path triggered by the dialog action.
            analytics.TrackAIPromoFlyoutShown("promo_click");
            UnsubscribeFromEvents();
            Dispatcher.InvokeAsync<Task>(ShowCallout, DispatcherPriority.ApplicationIdle);
        }


        /// <summary>
        /// Removes both triggers so later clicks or dialog actions cannot restart a countdown. The
        /// null checks cover a dialog timer that was never created and fields already cleared by an
        /// earlier call.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            eventAggregator.GetEvent<AIFreeDialogActionTakenEvent>().Unsubscribe(AIFreeDialogActionTaken);
            aIAnnouncementSettingsService.AIElementClicked -= AIAnnouncementSettingsService_AIElementClicked;

            if (aiElementsIdleTimer != null)
            {
                aiElementsIdleTimer.Elapsed -= ClickTimer_Elapsed;
                aiElementsIdleTimer.Dispose();
                aiElementsIdleTimer = null;
            }

            if (aiAnnouncementDialogClickTimer != null)
            {
                aiAnnouncementDialogClickTimer.Elapsed -= AiFreeDialogClickTimer_Elapsed;
                aiAnnouncementDialogClickTimer.Dispose();
                aiAnnouncementDialogClickTimer = null;
            }
        }
    }
}
