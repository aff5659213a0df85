/*
 * Shows a callout encouraging translation after an existing document opens, based on the languages
 * that document reports. Setting CurrentDocumentViewModel moves a weak DocumentOpened subscription
 * to the new view model. The handler decides whether to show the callout and which language it
 * concerns, stores that in two fields, and then queues ShowCallout on the dispatcher.
 * CreateCalloutViewModel copies those fields, Title and Text into a new view model and listens for
 * its Closed event. On close, a per-language popup state may be saved as Seen, and the next
 * DocumentOpened check reads that state to suppress the callout for that language.
 */
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Controls.Callouts;
using QuareFen.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Popups.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class EncourageTranslationCalloutBehavior : PendingCalloutBehavior
    {
        /// <summary>
        /// Reads and writes per-language popup states, keyed by GetPopupLanguageId, so that a
        /// dismissal for one language does not affect another.
        /// </summary>
        protected readonly IPopupSettingsService infoPopupSettingsService;
        /// <summary>
        /// Written by OnDocumentOpened just before the callout is queued, and read when the view
        /// model is built; it is true only in the single-foreign-language case.
        /// </summary>
        bool neverShowForThisLanguageAvailable;
        /// <summary>
        /// Language id that is compared against culture LCIDs; it stays 0 when the document reports
        /// several languages.
        /// </summary>
        int languageCode;

        //DependencyProperties
        public static readonly DependencyProperty CurrentDocumentViewModelProperty =
            DependencyProperty.Register(
                "CurrentDocumentViewModel",
                typeof(IDocumentViewModel),
                typeof(EncourageTranslationCalloutBehavior),
                new FrameworkPropertyMetadata(null, OnCurrentDocumentViewModelChanged));

        public static readonly DependencyProperty LanguageSettingsViewModelProperty =
            DependencyProperty.Register(
                "LanguageSettingsViewModel",
                typeof(ILanguageSettingsViewModel),
                typeof(EncourageTranslationCalloutBehavior),
                new PropertyMetadata(null));

        //constructors
        static EncourageTranslationCalloutBehavior()
        {
            // Style needs to be overriden by the actual derived class
            // with the already in place InfoCalloutStyle
            var style = System.Windows.Application.Current.Resources["InfoCalloutStyle"] as Style;
            // The override applies to this type and its subclasses; if the resource is missing or
            // is not a Style, the "as" cast makes the default null.
            CalloutStyleProperty.OverrideMetadata(typeof(EncourageTranslationCalloutBehavior), new PropertyMetadata(style));
        }

        /// <summary>
        /// Parameterless form for XAML creation; ServiceLocator.Current must already be configured,
        /// or the three lookups fail before the behavior exists.
        /// </summary>
        public EncourageTranslationCalloutBehavior()
            : this(
            ServiceLocator.Current.GetInstance<IPendingPopupService>(),
            ServiceLocator.Current.GetInstance<IPopupSettingsService>(),
            ServiceLocator.Current.GetInstance<ILogger>())

        {
        }

        public EncourageTranslationCalloutBehavior(IPendingPopupService pendingPopupService, IPopupSettingsService popupSettingsService,
            ILogger logger) : base(pendingPopupService, logger)
        {
            infoPopupSettingsService = popupSettingsService;

            // we don't allow this to happen automatically on attach
            ShowOnAttached = false;
        }

        //Functions
        public string GetPopupLanguageId(int languageId)
        {
            // For example, PopupId "Tip" and id 7 give "Tip_Language_7"; both the read in
            // OnDocumentOpened and the save on close use this, so their keys match.
            return $"{PopupId}_Language_{languageId}";
        }

        //Properties
        public IDocumentViewModel CurrentDocumentViewModel
        {
            get
            {
                return (IDocumentViewModel)GetValue(CurrentDocumentViewModelProperty);
            }
            set
            {
                SetValue(CurrentDocumentViewModelProperty, value);
            }
        }

        public ILanguageSettingsViewModel LanguageSettingsViewModel
        {
            get
            {
                return (ILanguageSettingsViewModel)GetValue(LanguageSettingsViewModelProperty);
            }
            set
            {
                SetValue(LanguageSettingsViewModelProperty, value);
            }
        }

        public string Title { get; set; }

        public string Text { get; set; }        

        /// <summary>
        /// Removing the handler from the old value keeps only the current document's openings
        /// active; WeakEventManager lets the behavior be collected even while the document view
        /// model is still alive.
        /// </summary>
        static void OnCurrentDocumentViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (EncourageTranslationCalloutBehavior)d;

            if (e.NewValue is IDocumentViewModel newDocumentModel)
            {
                WeakEventManager<IDocumentViewModel, DocumentOpenedEventArgs>.AddHandler(newDocumentModel, "DocumentOpened", instance.OnDocumentOpened);
            }

            if (e.OldValue is IDocumentViewModel oldDocumentModel)
            {
                WeakEventManager<IDocumentViewModel, DocumentOpenedEventArgs>.RemoveHandler(oldDocumentModel, "DocumentOpened", instance.OnDocumentOpened);
            }
        }

        void OnDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Documents opened as new never trigger the callout.
            if (sender is IDocumentViewModel documentViewModel && !e.IsOpenedAsNew)
            {
                var trySwitch = false;
                var neverAvailable = false;

                var popupId = PopupId;
                var languageId = 0;

                List<int> languages = documentViewModel.GetDocumentLanguages().ToList();

                // With zero languages neither branch runs, so nothing is shown.
                if (languages.Count == 1)
                {
                    string docLangCode = LanguageSettingsViewModel.CurrentLanguage.LangCode;
                    // Underscores become hyphens, so "en_US" becomes "en-US"; a null or empty code
                    // gives a null culture, and the docCulture?.LCID comparison below then never
                    // matches.
                    CultureInfo docCulture = string.IsNullOrEmpty(docLangCode) ? null : CultureInfo.CreateSpecificCulture(docLangCode.Replace("_", "-"));

                    CultureInfo uiCulture = (CultureInfo)Thread.CurrentThread.CurrentUICulture.Clone();

                    //only check if we're not in the same language
                    if (languages[0] != uiCulture.LCID
                        && languages[0] != docCulture?.LCID)
                    {
                        // The id is per language, so a Seen state saved for one language leaves
                        // other languages still eligible.
                        popupId = GetPopupLanguageId(languages[0]);

                        if (infoPopupSettingsService.ReadPopupState(popupId) == InfoPopupState.Unseen)
                        {
                            languageId = languages[0];
                            trySwitch = true;
                            neverAvailable = true;
                        }
                    }
                }
                else if (languages.Count > 1)
                {
                    // Several languages always show the callout, with language id 0 and no
                    // never-show option, and no stored state is read.
                    trySwitch = true;
                }

                if (trySwitch)
                {
                    // These must be set before ShowCallout runs, because the view model copies
                    // them when it is created.
                    languageCode = languageId;
                    neverShowForThisLanguageAvailable = neverAvailable;

                    var dispatcher = Dispatcher;
                    // ApplicationIdle priority runs the callout only after pending dispatcher work
                    // of higher priority, such as layout and rendering.
                    dispatcher.InvokeAsync(ShowCallout, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                }
            }
        }

        protected override CalloutViewModel CreateCalloutViewModel()
        {
            if (CalloutViewModel != null)
            {
                // Unhooking the previous view model means only the callout currently shown can
                // save a state.
                CalloutViewModel.Closed -= CalloutViewModel_Closed;
            }

            var translationCalloutViewModel = new EncourageTranslationCalloutViewModel(PopupId)
            {
                Title = Title,
                Text = Text,
                NeverShowForThisLanguageAvailable = neverShowForThisLanguageAvailable,
                LanguageId = languageCode
            };
            translationCalloutViewModel.Closed += CalloutViewModel_Closed;

            return translationCalloutViewModel;
        }

        private void CalloutViewModel_Closed(object sender, EventArgs e)
        {
            CalloutViewModel.Closed -= CalloutViewModel_Closed;
            // State is saved only if the user chose the never-show option; the key uses the view
            // model's LanguageId, which is the languageCode copied when it was created.
            if (sender is EncourageTranslationCalloutViewModel viewModel && viewModel.NeverShowForThisLanguage)
            {
                var popupId = GetPopupLanguageId(viewModel.LanguageId);
                // The save is not awaited; the logger is passed to Forget.
                infoPopupSettingsService.SavePopupState(popupId, InfoPopupState.Seen).Forget(logger);
            }
        }
    }
}
