/*
 * Backs the reading pane for one mail message. Load takes a MailViewContext, resolves the
 * message's account, and fills the header fields, recipients, attachments, info banners,
 * invitation and schedule views, security and action view models, and the MailViewerContext that
 * the body viewer renders. Translation runs between the TranslationViewModel, the viewer's
 * IMailViewerInteractions events, the account's translation store, and a shared observable through
 * which instances showing the same message keep each other in step. Many state changes end in
 * Reload, such as a translation being shown, a security policy change, a premium status change or
 * a rebuild of messages. Reload clears MailMessage so that Load treats the same context as a new
 * message. The nested MarkMessageAsSeen marks unread messages as read either at once or after a
 * configurable delay, and that delay is cancelled when another message is loaded.
 */
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.TagManager.Configurations;
using QuareFen.Telemetry;
using QuareFen.Wpf;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.MailViewer;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.Invitations;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Translation;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Translation;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Settings;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UrlChangeHandlerViewModel = GalreRex.Organizer.Wpf.ViewModels.UrlChangeHandlerViewModel;
using ILogger = OfficeSuite.Framework.ILogger;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ICalendar = OfficeSuite.Organizer.Core.Interfaces.ICalendar;
using IApplicationActivityTracker = OfficeSuite.Organizer.Wpf.Core.IApplicationActivityTracker;
using SearchKeywordsUtils = OfficeSuite.Organizer.Core.SearchKeywordsUtils;
using static OfficeSuite.Framework.LoggerExtensions;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;
using InfoMessage = OfficeSuite.Organizer.Wpf.Enums.InfoMessage;
using InfoMessageType = OfficeSuite.Organizer.Wpf.Enums.InfoMessageType;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    /// <summary>
    /// Implements the zoom and attachment-event contracts on top of the shared mail base view
    /// model, which supplies recipients, attachments and the attachment loading state used below.
    /// </summary>
    public class MailDetailsViewModel : MailBaseViewModel<MailDetailsViewModel>, ILoadNotificatable, IAttachmentEvents,
        IZoomable
    {
        private readonly List<IBinding> bindings = new List<IBinding>();
        /// <summary>
        /// Cancelled when a different message starts loading, so attachment loading for the
        /// previous message stops. A new source is created for each LoadMessageDetails call.
        /// </summary>
        private CancellationTokenSource loadAttachmentsCancellationTokenSource;
        private readonly IProfileUtils profileUtils;
        private readonly Func<Account, IMailMessageSummaryLight, ICalendar, InvitationViewModelBase> invitationViewModelFactory;
        private readonly Func<Account, ICalendar, MailScheduleViewModel> mailScheduleViewModelFactory;
        private readonly Func<MailMessageSummary, MailMessageSecurityViewModel> mailMessageSecurityViewModelFactory;
        private readonly Func<MailMessageViewModel, MailMessageActionsViewModel> mailMessageActionsViewModelFactory;
        private readonly Func<TranslationViewModel> translationViewModelFactory;
        private readonly IApplicationActivityTracker activityTracker;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        /// <summary>
        /// Publishes this instance's translation status changes; the paired observable below
        /// delivers the status changes of every publisher, including those of this instance.
        /// </summary>
        private readonly IObserver<MailMessageTranslationEventArgs> translationObserver;
        private readonly IObservable<MailMessageTranslationEventArgs> translationObservable;
        /// <summary>
        /// Created once in the constructor and kept for the view model's lifetime; its delay is
        /// refreshed from mail settings.
        /// </summary>
        private MarkMessageAsSeen markMessageAsSeen;
        /// <summary>
        /// Holds the settings and translation subscriptions so that Cleanup can dispose them
        /// together.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private IDispatcher dispatcher;

        /// <summary>
        /// Raised with a title and message when the viewer reports a failed translation.
        /// </summary>
        public InteractionRequest<Notification, MessageBoxResult> TranslationErrorInteraction { get; }
            = new InteractionRequest<Notification, MessageBoxResult>();

        /// <summary>
        /// Backing field of TranslationViewModel. Assign through the property so that the language
        /// event handlers move to the new instance.
        /// </summary>
        public TranslationViewModel translationViewModel;
        private CancellationTokenSource translateCancellationTokenSource;
        /// <summary>
        /// Gates TranslateCommand. It is false from the start of a translation request until the
        /// viewer reports content or failure, or until another instance reports it finished.
        /// </summary>
        private bool translateCanExecute = true;
        public ObservableCollection<InfoMessageData> InfoMessages { get; } = new ObservableCollection<InfoMessageData>();
        public InteractionRequest PrintInteractionRequest { get; } = new InteractionRequest();
        public InteractionRequest SetAsSeenInteraction { get; } = new InteractionRequest();
        private ulong folderId;
        /// <summary>
        /// The context from the last Load call. Reload and Highlight read it again, so it stays set
        /// even while MailMessage is cleared.
        /// </summary>
        private MailViewContext viewContext;
        /// <summary>
        /// Owned by the delayed mark-as-seen task, which disposes it when it ends. Load only
        /// cancels it, through CancelDelayedSeenIfNeeded.
        /// </summary>
        private CancellationTokenSource seenSetterCancellationTokenSource;
        /// <summary>
        /// Set by Cleanup. Dispatched translation callbacks check it so they do nothing after
        /// shutdown has begun.
        /// </summary>
        private bool cleanedUp = false;
        private MailMessageViewModel mailMessage;
        private InvitationViewModelBase invitationViewModel;
        private MailScheduleViewModel scheduleViewModel;
        private string initials;
        private SolidColorBrush profileColor;
        private RecipientViewModel from;
        private RecipientViewModel sender;
        private DateTime date;
        private MatchCollection matchesSubject;
        private MatchCollection matchesFrom;
        private MatchCollection matchesSender;
        private MailViewerContext mailViewerContext;
        private IMailViewerInteractions mailViewerInteractions;
        /// <summary>
        /// Set in Load from the resolved mail account and cleared by Reload; the CurrentAccount
        /// override exposes it to the base class.
        /// </summary>
        Account currentAccount;
        private double zoomLevel;
        private MailMessageSecurityViewModel mailMessageSecurityViewModel;
        private MailMessageActionsViewModel mailMessageActions;

        /// <summary>
        /// Wires commands, weak application event handlers, activity tracker events, settings and
        /// translation subscriptions, and the premium-status listener. No message is shown until
        /// Load is called.
        /// </summary>
        public MailDetailsViewModel(
            IMailApplication application, ILogger logger, IEmptyValidator validator,
            IComposeWindowService composeWindowService, IGlobalSettings settings, IInputOutputService intputOutputService,
            IProfileUtils profileUtils, Func<SequenceNumber, MailCompositionPart, MailAttachmentViewModel> mailAttachemtViewModelFactory,
            IExceptionHelper exceptionHelper, IDispatcher dispatcher, IImageLoader imageLoader,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
            Func<Account, IMailMessageSummaryLight, ICalendar, InvitationViewModelBase> invitationViewModelFactory,
            Func<Account, ICalendar, MailScheduleViewModel> mailScheduleViewModelFactory, UrlChangeHandlerViewModel urlChangeHandler,
            Func<MailMessageSummary, MailMessageSecurityViewModel> mailMessageSecurityViewModelFactory,
            Func<MailMessageViewModel, MailMessageActionsViewModel> mailMessageActionsViewModelFactory,
            Func<TranslationViewModel> translationViewModelFactory,
            IClipboard cliboard,
            IAsyncDataObjectFactory dataObjectFactory,
            ICalendarFileOpener calendarFileOpener,
            IApplicationActivityTracker activityTracker,
            IApplicationSettingsRepository applicationSettingsRepository,
            IObserver<MailMessageTranslationEventArgs> translationObserver,
            IObservable<MailMessageTranslationEventArgs> translationObservable,
            CurrentUserViewModel currentUserViewModel)
            : base(application, validator, logger, settings, intputOutputService, exceptionHelper, imageLoader, mailAttachemtViewModelFactory,
                mailMessageSummaryViewModelFactory, mailMessageViewModelFactory, cliboard, dataObjectFactory, calendarFileOpener)
        {
            this.profileUtils = profileUtils;
            this.dispatcher = dispatcher;
            this.invitationViewModelFactory = invitationViewModelFactory;
            UrlChangeHandler = urlChangeHandler;
            this.mailMessageSecurityViewModelFactory = mailMessageSecurityViewModelFactory;
            this.mailMessageActionsViewModelFactory = mailMessageActionsViewModelFactory;
            this.translationViewModelFactory = translationViewModelFactory;

            this.activityTracker = activityTracker;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.translationObserver = translationObserver;
            this.translationObservable = translationObservable;

            // Gets a reference back to this instance so it can raise SetAsSeenInteraction after
            // marking a message read.
            this.markMessageAsSeen = new MarkMessageAsSeen(mailApplication, this);

            // HasCc and HasBcc are computed, so they are re-announced whenever the underlying
            // collections change.
            this.Cc.CollectionChanged += (sender, args) => RaisePropertyChanged(nameof(HasCc));
            this.Bcc.CollectionChanged += (sender, args) => RaisePropertyChanged(nameof(HasBcc));

            // The details pane shows a received message, so attachments are read-only here.
            CanRemoveAttachments = false;

            // Print is enabled only while a message is loaded; the MailMessage setter re-queries
            // this.
            this.PrintCommand = new DelegateCommand(OnPrintExecuted, OnPrintCanExecute);
            this.TranslateCommand = new DelegateCommand<string>(OnTranslateCommandExecuted, OnTranslateCommandExecuteChanged);
            this.ToggleTranslateCommand = new DelegateCommand<string>(OnToggleTranslateCommandExecuted);
            this.ShowOriginalCommand = new DelegateCommand(OnShowOriginalCommandExecuted);

            // Weak handlers mean the long-lived application object does not keep this view model
            // reachable through these subscriptions.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoving), AccountRemoving);
            // Shutdown is the trigger for Cleanup, which disposes subscriptions and stops
            // dispatched translation callbacks.
            WeakEventManager<IApplication, EventArgs>.AddHandler(application, nameof(IApplication.ShutdownStarting), (s, e) => Cleanup());
            WeakEventManager<IMailApplication, MailMessagesRebuilt>.AddHandler(application, nameof(IMailApplication.MailMessagesRebuilt), OnMailMessagesRebuilt);
            this.mailScheduleViewModelFactory = mailScheduleViewModelFactory;

            // The import runs fire-and-forget; a failure inside TryImportCalendarParts goes to the
            // logger passed to Forget.
            ImportCalendarCommand = new DelegateCommand(() =>
            {
                TryImportCalendarParts().Forget(logger);
            });

            // Keeps the failed-outbox warning banner in step with the activity tracker while a
            // message is shown.
            activityTracker.FailedOutboxMessageActivityAdded += ActivityTracker_FailedOutboxMessageActivityAdded;
            activityTracker.FailedOutboxMessageActivityRemoved += ActivityTracker_FailedOutboxMessageActivityRemoved;

            // Seeds the mark-as-seen delay in seconds; MailSettings_PropertiesChanged keeps it
            // current afterwards.
            markMessageAsSeen.WaitBeforeSetUnseenDelay = applicationSettingsRepository.Read<IMailSettings>().WaitBeforeSetUnseenDelay;

            // Notifications are posted to the synchronization context captured at construction,
            // normally the UI thread that built the view model.
            subscriptions.Add(applicationSettingsRepository.SubscribeForNotifications<IMailSettings>(MailSettings_PropertiesChanged, SynchronizationContext.Current));
            // Every published translation event reaches OnTranslationEvent, including events this
            // instance raised itself, which that handler filters out.
            subscriptions.Add(translationObservable.Subscribe(OnTranslationEvent));

            CurrentUserViewModel = currentUserViewModel;
            CurrentUserViewModel.PropertyChanged += CurrentUserViewModel_PropertyChanged;
        }

        /// <summary>
        /// Re-reads the setting only when the notified property list names the delay, so other
        /// mail-setting changes are ignored.
        /// </summary>
        void MailSettings_PropertiesChanged(IEnumerable<string> propertyNames)
        {
            if (propertyNames.Any(p => p == nameof(IMailSettings.WaitBeforeSetUnseenDelay)))
            {
                markMessageAsSeen.WaitBeforeSetUnseenDelay = applicationSettingsRepository.Read<IMailSettings>().WaitBeforeSetUnseenDelay;
            }
        }

        public DelegateCommand ImportCalendarCommand { get; set; }
        public DelegateCommand<string> TranslateCommand { get; }
        public ICommand ToggleTranslateCommand { get; }
        public ICommand ShowOriginalCommand { get; }
        public CurrentUserViewModel CurrentUserViewModel { get; }

        /// <summary>
        /// Moves the three language event handlers from the old instance to the new one, so a
        /// replaced TranslationViewModel can no longer trigger translations here.
        /// </summary>
        public TranslationViewModel TranslationViewModel
        {
            get => translationViewModel;
            set
            {
                if (translationViewModel != null)
                {
                    translationViewModel.LanguagesUpdated -= TranslationViewModel_LanguagesUpdated;
                    translationViewModel.DefaultLanguageChanged -= TranslationViewModel_DefaultLanguageChanged;
                    translationViewModel.SelectedLanguageChanged -= TranslationViewModel_SelectedLanguageChanged;
                }

                // Set raises the change notification only when the reference differs; the handlers
                // are still re-attached either way.
                Set(ref translationViewModel, value);

                if (translationViewModel != null)
                {
                    translationViewModel.LanguagesUpdated += TranslationViewModel_LanguagesUpdated;
                    translationViewModel.DefaultLanguageChanged += TranslationViewModel_DefaultLanguageChanged;
                    translationViewModel.SelectedLanguageChanged += TranslationViewModel_SelectedLanguageChanged;
                }
            }
        }

        /// <summary>
        /// Whether a stored translation is shown depends on IsPremium (see Load and
        /// LoadMessageDetails), so a change in premium status reloads the message.
        /// </summary>
        private void CurrentUserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CurrentUserViewModel.IsPremium))
            {
                Reload();
            }
        }

        /// <summary>
        /// A user's language pick starts a translation to that language's two-letter code; a
        /// cleared selection does nothing.
        /// </summary>
        private void TranslationViewModel_SelectedLanguageChanged(object sender, EventArgs e)
        {
            var id = TranslationViewModel?.SelectedLanguageId;
            if (id is not null)
            {
                OnTranslateCommandExecuted(id.TwoLetterISOLanguageName);
            }
        }

        private void TranslationViewModel_LanguagesUpdated(object sender, EventArgs e)
        {
            SelectTranslationLanguage();
        }

        private void TranslationViewModel_DefaultLanguageChanged(object sender, EventArgs e)
        {
            SelectTranslationLanguage();
        }

        /// <summary>
        /// Chooses which language the picker shows for the current message. It uses the stored
        /// translation's language if the picker lists it, and otherwise the default language. If a
        /// stored translation exists in a language the picker lacks, the original is shown instead.
        /// </summary>
        private void SelectTranslationLanguage()
        {
            if (MailMessage is not null && TranslationViewModel is not null)
            {
                // Without a loaded account there is no translation store to consult, so the picker
                // is left unchanged.
                var account = mailApplication.GetAccount<IMailAccount>(MailMessage.Account);
                if (account is not null)
                {
                    var languageToSelect = TranslationViewModel.DefaultLanguage;
                    var translation = account.Translations.GetTranslation(MailMessage.Id);
                    if (translation is not null)
                    {
                        // Example: a stored translation in "de" with "de" in Languages selects
                        // German; with no "de" entry the original content is restored.
                        if (TranslationViewModel.Languages?.FirstOrDefault(x => x.TwoLetterISOLanguageName == translation.Language) is { } language)
                        {
                            languageToSelect = language;
                        }
                        else
                        {
                            OnShowOriginalCommandExecuted();
                        }
                    }

                    // The selection handler is detached while the picker is set, because otherwise
                    // this programmatic change would start a translation through
                    // TranslationViewModel_SelectedLanguageChanged.
                    try
                    {
                        TranslationViewModel.SelectedLanguageChanged -= TranslationViewModel_SelectedLanguageChanged;

                        TranslationViewModel.SelectedLanguageId = TranslationViewModel.Languages?.FirstOrDefault(
                            x => x.TwoLetterISOLanguageName == languageToSelect.TwoLetterISOLanguageName);

                        // Falls back to the default language when Languages is null or has no
                        // entry with the wanted code.
                        if (TranslationViewModel.SelectedLanguageId is null)
                        {
                            TranslationViewModel.SelectedLanguageId = TranslationViewModel.DefaultLanguage;
                        }
                    }
                    finally
                    {
                        // Re-attached in finally, so an exception while setting the selection does
                        // not leave user picks ignored.
                        TranslationViewModel.SelectedLanguageChanged += TranslationViewModel_SelectedLanguageChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Command entry point; the async work runs detached and its exceptions go to the logger.
        /// </summary>
        private void OnTranslateCommandExecuted(string toLang)
        {
            OnTranslateCommandExecutedAsync(toLang).Forget(logger);
        }

        /// <summary>
        /// A translation is requested only when the feature is not locked, a message is loaded, and
        /// the message exists and is fully downloaded. A stored translation in the requested
        /// language is re-activated instead of being fetched again.
        /// </summary>
        private async Task OnTranslateCommandExecutedAsync(string toLang)
        {
            if (!MiraLor.EldaNix.Current.FeatureIsLocked("Translate") && MailMessage is not null)
            {
                if (await MailMessage.CheckMessageExistsAndFullyDownloaded(true))
                {
                    var account = mailApplication.GetAccount<IMailAccount>(MailMessage.Account);
                    if (account is not null)
                    {
                        var translationAlreadyDownloaded = false;
                        var translation = account.Translations.GetTranslation(MailMessage.Id);
                        // Matches on language code only. Example: a stored "fr" translation and
                        // toLang "fr" takes this branch, while toLang "es" falls through and
                        // requests a new translation.
                        if (translation is not null && translation.Language == toLang)
                        {
                            // An already active translation in the requested language needs no
                            // work. An inactive one is switched on, reloaded and announced to
                            // other instances.
                            if (!translation.IsActive)
                            {
                                account.Translations.ActivateTranslation(translation);
                                Reload();
                                this.translationObserver.OnNext(new MailMessageTranslationEventArgs(this, new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                                    MailMessageTranslationEventStatus.TranslatedContentShown));
                            }
                        }
                        else
                        {
                            // The flag becomes true exactly when no stored translation matches
                            // toLang; only then does the viewer get a translation request.
                            translationAlreadyDownloaded = true;
                        }

                        if (translationAlreadyDownloaded)
                        {
                            try
                            {
                                // Disables TranslateCommand here and, through TranslationStarting,
                                // in the other instances showing this message, until the viewer
                                // reports a result.
                                this.translateCanExecute = false;
                                TranslateCommand?.RaiseCanExecuteChanged();
                                this.translationObserver.OnNext(new MailMessageTranslationEventArgs(this, new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                                    MailMessageTranslationEventStatus.TranslationStarting));
                                // Cancels any translation still running in this instance before
                                // its source is replaced, so only the newest request can complete.
                                this.translateCancellationTokenSource?.Cancel();
                                this.translateCancellationTokenSource?.Dispose();
                                this.translateCancellationTokenSource = new CancellationTokenSource();
                                // Hands the subject to the viewer for translation. The result
                                // arrives later through TranslatedContentAvailable or
                                // TranslationFailed, not as a return value.
                                await MailViewerInteractions.TranslateAsync("text", MailMessage.Subject, null,
                                    toLang, translateCancellationTokenSource.Token);
                            }
                            catch (Exception)
                            {
                                // If the request itself throws, the command is re-enabled and
                                // TranslationFinished is published, so that no instance keeps
                                // translation disabled.
                                this.translateCanExecute = true;
                                TranslateCommand?.RaiseCanExecuteChanged();
                                this.translationObserver.OnNext(new MailMessageTranslationEventArgs(this,
                                    new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                                    MailMessageTranslationEventStatus.TranslationFinished));
                                // Rethrows so the exception reaches the Forget call and its
                                // logger.
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The parameter is ignored; availability is the same for every language.
        /// </summary>
        private bool OnTranslateCommandExecuteChanged(string toLang)
        {
            return this.translateCanExecute;
        }

        /// <summary>
        /// Translates when nothing is translated yet or a different language is shown. Otherwise it
        /// shows the original. Example: with "de" shown, toggling "de" reverts the content and
        /// toggling "fr" translates to French.
        /// </summary>
        private void OnToggleTranslateCommandExecuted(string toLang)
        {
            if (this.TranslationViewModel is not null)
            {
                if (!this.translationViewModel.IsTranslated || this.translationViewModel.SelectedLanguageId?.TwoLetterISOLanguageName != toLang)
                {
                    OnTranslateCommandExecuted(toLang);
                }
                else
                {
                    this.OnShowOriginalCommandExecuted();
                }
            }
        }

        /// <summary>
        /// Runs the async show-original work detached, with exceptions logged.
        /// </summary>
        private void OnShowOriginalCommandExecuted()
        {
            OnShowOriginalCommandExecutedAsync().Forget(logger);
        }

        /// <summary>
        /// Deactivates the stored translation, reloads so the original subject and body are shown,
        /// and tells other instances that the original is visible.
        /// </summary>
        private async Task OnShowOriginalCommandExecutedAsync()
        {
            if (MailMessage is not null && TranslationViewModel is not null)
            {
                if (await MailMessage.CheckMessageExistsAndFullyDownloaded(true))
                {
                    var account = mailApplication.GetAccount<IMailAccount>(MailMessage.Account);
                    {
                        // DeactivateTranslation returning false means nothing changes, and no
                        // reload or event follows.
                        if (account is not null && account.Translations.DeactivateTranslation(MailMessage.Id))
                        {
                            TranslationViewModel.IsTranslated = false;
                            Reload();
                            this.translationObserver.OnNext(new MailMessageTranslationEventArgs(this, new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                                MailMessageTranslationEventStatus.OriginalContentShown));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies translation events raised by other instances for the same account and message
        /// id, so several open views of one message stay consistent.
        /// </summary>
        private void OnTranslationEvent(MailMessageTranslationEventArgs args)
        {
            // The sender check drops this instance's own events, which it has already applied
            // locally.
            if (MailMessage is not null && TranslationViewModel is not null && args.MessageAccountItem == new AccountItem(MailMessage.Account, (int)MailMessage.Id) && this != args.Sender)
            {
                // Content events also reload, so this view re-reads whichever subject and body the
                // other instance activated.
                if (args.Status == MailMessageTranslationEventStatus.TranslatedContentShown || args.Status == MailMessageTranslationEventStatus.OriginalContentShown)
                {
                    TranslationViewModel.IsTranslated = args.Status == MailMessageTranslationEventStatus.TranslatedContentShown;
                    Reload();
                }
                else if (args.Status == MailMessageTranslationEventStatus.TranslationStarting)
                {
                    translateCanExecute = false;
                    TranslateCommand?.RaiseCanExecuteChanged();
                }
                else if (args.Status == MailMessageTranslationEventStatus.TranslationFinished)
                {
                    translateCanExecute = true;
                    TranslateCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The view handles the print request; failures are logged through Forget.
        /// </summary>
        private void OnPrintExecuted()
        {
            PrintInteractionRequest.RaiseAsync().Forget(logger);
        }

        /// <summary>
        /// Re-evaluated whenever the MailMessage setter assigns a different message.
        /// </summary>
        private bool OnPrintCanExecute()
        {
            return this.MailMessage != null;
        }


        private void AccountRemoving(object sender, AccountEventArgs e)
        {
            var removingCurrentAccount = CurrentAccount == e.Account;
        }

        public void Loaded()
        {
        }

        public IContentProvider ContentProvider { get; set; }
        public DelegateCommand PrintCommand { get; set; }

        public bool MessageSelected { get; set; }

        /// <summary>
        /// surpressAttachmentsEvents comes from the base class and suppresses every attachment
        /// notification, including the size and text summaries below.
        /// </summary>
        public override void RaiseAttachmentRelatedEvents()
        {
            if (!surpressAttachmentsEvents)
            {
                RaisePropertyChanged(nameof(TotalAttachmentsSize));
                RaisePropertyChanged(nameof(TotalAttachmentsText));
                base.RaiseAttachmentRelatedEvents();
            }
        }

        /// <summary>
        /// Forces a full reload of the current context. Clearing MailMessage makes Load's
        /// comparison with the new message fail, so every field is rebuilt. Nothing happens before
        /// the first Load.
        /// </summary>
        void Reload()
        {
            if (this.viewContext != null)
            {
                MailMessage = null;
                currentAccount = null;
                Load(this.viewContext);
            }
        }

        /// <summary>
        /// Shows the message in viewContext, or clears the pane when the context or its message is
        /// null. If the same account and id are already shown, only the highlights are refreshed.
        /// Exceptions are logged and not rethrown, so a partly filled pane can remain.
        /// </summary>
        public void Load(MailViewContext viewContext, bool setAsSeenImmediately = false)
        {
            logger.LogInfo($"MailDetailsViewModel.Load: Loading message {viewContext?.MailMessage?.Id} {viewContext?.MailMessage?.Subject}, Account: {viewContext?.SourceAccount?.Guid}");

            // Each load starts a fresh sequence number, which the base class uses when creating
            // attachment view models.
            this.sequenceNumber = new SequenceNumber();

            // Cancels a pending delayed mark-as-seen when the message changes or is cleared.
            // Reloading the same message leaves the timer running.
            markMessageAsSeen.CancelDelayedSeenIfNeeded(MailMessage, viewContext?.MailMessage, seenSetterCancellationTokenSource);
            this.viewContext = viewContext;

            if (viewContext != null && viewContext.MailMessage != null)
            {
                try
                {
                    // A message is new when nothing is shown or its account or id differs from the
                    // shown one.
                    if (MailMessage == null || MailMessage.Account != viewContext.MailMessage.Account || MailMessage.Id != viewContext.MailMessage.Id)
                    {
                        // Stops attachment loading for the previous message before its state is
                        // replaced.
                        loadAttachmentsCancellationTokenSource?.Cancel();

                        if (MailMessage != null)
                        {
                            MailMessage.PropertyChanged -= MailMessage_PropertyChanged;
                        }

                        InfoMessages.Clear();

                        // Assigned before the account lookup. If the account cannot be resolved,
                        // the message stays set but none of the detail fields are filled.
                        MailMessage = viewContext.MailMessage;

                        var mailAccount = mailApplication.GetAccount<IMailAccount>(MailMessage.Account);
                        if (mailAccount != null)
                        {
                            currentAccount = mailAccount.Account;
                            AccountRemoved = false;
                            SourceAccount = viewContext.SourceAccount;

                            // The old invitation is detached and unsubscribed before being
                            // dropped, so it stops updating this pane's banners.
                            if (InvitationViewModel != null)
                            {
                                InvitationViewModel.InfoMessagesUpdated -= InvitationViewModelOnInfoMessagesUpdated;
                                InvitationViewModel.Unsubscribe();
                            }

                            InvitationViewModel = null;
                            ScheduleViewModel = null;

                            // A new TranslationViewModel is made for each message; the property
                            // setter moves the language handlers to it.
                            TranslationViewModel = this.translationViewModelFactory();
                            // A stored active translation counts as shown only for premium users,
                            // which matches LoadMessageDetails' choice of subject.
                            TranslationViewModel.IsTranslated =
                                CurrentUserViewModel.IsPremium && mailAccount.Translations.HasActiveTranslation(MailMessage.Id);
                            SelectTranslationLanguage();

                            if (MailMessage.IsImportant)
                            {
                                InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.Important });
                            }
                            if (MailMessage.IsLowImportance)
                            {
                                InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.LowImportance });
                            }
                            if (MailMessage.IsFlagged)
                            {
                                InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.Flagged });
                            }
                            // Adds a warning when the activity tracker already lists this message
                            // as a failed outbox message. Later changes arrive through the tracker
                            // event handlers.
                            if (activityTracker.GetFailedOutboxMessages().FirstOrDefault(x => x.Account == MailMessage.Account && x.Id == (int)MailMessage.Id) != null)
                            {
                                InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.FailedOutboxMessage, MessageType = InfoMessageType.Warning });
                            }

                            MailMessage.PropertyChanged += MailMessage_PropertyChanged;

                            if (mailAccount != null)
                            {
                                // Only the first calendar part builds the invitation and schedule
                                // views, even if the message has more than one.
                                var parts = mailAccount.MessageParts.GetCalendarParts(MailMessage.Id).ToList();
                                if (parts.Any())
                                {
                                    try
                                    {
                                        var calendar = mailAccount.MessageParts
                                            .GetCalendarPartContent(parts.First().Id);
                                        if (calendar != null)
                                        {
                                            // Temporary accounts resolve the invitation against
                                            // the application's default account, because the
                                            // temporary account is not a real target account.
                                            var targetAccount = mailAccount.IsTemp
                                                ? mailApplication.DefaultAccount
                                                : mailAccount.Account;
                                            InvitationViewModel = invitationViewModelFactory(targetAccount,
                                                viewContext.MailMessage, calendar);
                                            // The schedule view is created even if the invitation
                                            // factory returns null.
                                            ScheduleViewModel = mailScheduleViewModelFactory(targetAccount, calendar);
                                            if (InvitationViewModel != null)
                                            {
                                                foreach (var msg in InvitationViewModel.InfoMessages)
                                                {
                                                    InfoMessages.Add(msg);
                                                }
                                                InvitationViewModel.InfoMessagesUpdated += InvitationViewModelOnInfoMessagesUpdated;
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // A calendar part that cannot be read is logged and shown
                                        // as a banner; loading continues without the invitation.
                                        logger.LogError(e);
                                        InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.MeetingDataCannotBeDisplayed });
                                        InvitationViewModel = null;
                                    }
                                }

                            }

                            // Loads the summary with addresses and parts. A null result leaves the
                            // header unfilled and skips the security, actions and viewer setup
                            // below.
                            var mailSummary = LoadMessage(mailAccount, MailMessage.Id);

                            // Notify UI about data completion
                            LoadMessageDetails(mailSummary);
                            // Runs after LoadMessageDetails so that From, Sender, Subject,
                            // recipients and attachments exist to match against.
                            Highlight();

                            if (mailSummary != null)
                            {
                                MailMessageSecurityViewModel = this.mailMessageSecurityViewModelFactory(mailSummary);

                                // Only unread messages are marked. Example: with a delay of 0 they
                                // are marked at once; with a delay of 3 they are marked after
                                // three seconds, unless another message is loaded first.
                                if (MailMessage.Unread)
                                {
                                    // A zero delay or an explicit request marks the message
                                    // through the dispatcher instead of waiting.
                                    if (setAsSeenImmediately || markMessageAsSeen.WaitBeforeSetUnseenDelay == 0)
                                    {
                                        // The seen state is set in a dispatched call; failures are
                                        // logged through Forget.
                                        dispatcher.InvokeAsync(() => markMessageAsSeen.SetAsSeen(MailMessage).Forget(logger));
                                    }
                                    else if (viewContext.ExecuteDelayedSetAsSeen)
                                    {
                                        // The delayed path runs only when the context asks for it;
                                        // otherwise the unread message stays unread.
                                        seenSetterCancellationTokenSource = new CancellationTokenSource();
                                        markMessageAsSeen.SetAsSeenAfterDelay(MailMessage, seenSetterCancellationTokenSource).Forget(logger);
                                    }
                                }

                                MailMessageActions = this.mailMessageActionsViewModelFactory(MailMessage);

                                // Built last, since it reads the security view model's
                                // remote-content permission. Setting it also sets MessageSelected.
                                MailViewerContext = new MailViewerContext
                                {
                                    AllowRemoteContent = this.MailMessageSecurityViewModel.CanDownloadRemoteContent,
                                    Message = new AccountItem(mailAccount.Account, (int)MailMessage.Id),
                                    HighlightRegex = (viewContext.Highlights?.GetHighlights("content",
                                            "contents", "body") ?? Enumerable.Empty<string>())
                                        .GetRegexJavascript()
                                };
                            }
                        }
                    }
                    else
                    {
                        // The same message was requested again, for example with new search terms,
                        // so only the highlights are refreshed.
                        if (MailMessage != null)
                        {
                            Highlight();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    logger.LogInfo("FetchMessage cancelled");
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            }
            else
            {
                // Clears the viewer first so MessageSelected becomes false, then the message,
                // security view and translation view.
                MailViewerContext = null;
                MailMessage = null;
                MailMessageSecurityViewModel = null;
                TranslationViewModel = null;
            }
        }

        /// <summary>
        /// Rebuilds the banners from the message's importance and flag states plus the invitation's
        /// current messages, whenever the invitation reports a change.
        /// </summary>
        void InvitationViewModelOnInfoMessagesUpdated(object o, EventArgs e)
        {
            if (MailMessage != null)
            {
                InfoMessages.Clear();

                if (MailMessage.IsImportant)
                {
                    InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.Important });
                }
                if (MailMessage.IsLowImportance)
                {
                    InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.LowImportance });
                }
                if (MailMessage.IsFlagged)
                {
                    InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.Flagged });
                }

                if (invitationViewModel != null)
                {
                    foreach (var msg in invitationViewModel.InfoMessages)
                    {
                        InfoMessages.Add(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps exactly one Flagged banner while the message is flagged and none once it is
        /// unflagged; other property changes are ignored.
        /// </summary>
        private void MailMessage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MailMessage != null)
            {
                if (e.PropertyName == "IsFlagged")
                {
                    var message = InfoMessages.FirstOrDefault(x => x.Message == InfoMessage.Flagged);
                    if (MailMessage.IsFlagged)
                    {
                        if (message == null)
                        {
                            InfoMessages.Add(new InfoMessageData() { Message = InfoMessage.Flagged });
                        }
                    }
                    else if (message != null)
                    {
                        InfoMessages.Remove(message);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on application shutdown. It stops invitation updates, disposes the settings and
        /// translation subscriptions, detaches the premium listener, and marks the instance so
        /// dispatched callbacks do nothing.
        /// </summary>
        private void Cleanup()
        {
            translateCancellationTokenSource?.Dispose();
            InvitationViewModel?.Unsubscribe();
            subscriptions.Dispose();
            CurrentUserViewModel.PropertyChanged -= CurrentUserViewModel_PropertyChanged;
            cleanedUp = true;
        }

        /// <summary>
        /// Reference comparison decides whether to notify; the same instance set twice raises
        /// nothing.
        /// </summary>
        public MailMessageViewModel MailMessage
        {
            get
            {
                return mailMessage;
            }
            set
            {
                if (value != this.mailMessage)
                {
                    this.mailMessage = value;
                    RaisePropertyChanged();
                    // Print availability depends on MailMessage, so the command is re-queried on
                    // every change.
                    PrintCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Sums the sizes of all current attachments and formats the total. Example: 1,000 and 536
        /// bytes give 1536, shown as "1.5 KB".
        /// </summary>
        public string TotalAttachmentsSize
        {
            get
            {
                ulong sizeTotal = 0;
                foreach (var item in Attachments)
                {
                    sizeTotal += item.Size;
                }

                return GetHumanReadableFileSize(sizeTotal);
            }

        }

        public InvitationViewModelBase InvitationViewModel
        {
            get => invitationViewModel;
            set
            {
                if (invitationViewModel != value)
                {
                    invitationViewModel = value;
                    RaisePropertyChanged(nameof(InvitationViewModel));
                }
            }
        }

        public MailScheduleViewModel ScheduleViewModel
        {
            get => scheduleViewModel;
            set => Set(ref scheduleViewModel, value);
        }

        public string Initials
        {
            get => initials;
            set
            {
                if (initials != value)
                {
                    initials = value;
                    RaisePropertyChanged(nameof(Initials));
                }
            }
        }

        public SolidColorBrush ProfileColor
        {
            get => profileColor;
            set
            {
                if (this.profileColor != value)
                {
                    profileColor = value;
                    RaisePropertyChanged(nameof(ProfileColor));
                }
            }
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or TB is reached, then formats it with at
        /// most one decimal. Example: 5 gives "5 B" and 3,145,728 gives "3 MB".
        /// </summary>
        string GetHumanReadableFileSize(double length)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB" };
            int order = 0;
            // The order cap keeps the index inside the array, so very large totals stay in TB
            // instead of overflowing it.
            while (length >= 1024 && order < sizes.Length - 1)
            {
                order++;
                length = length / 1024;
            }
            // The "0.#" format drops a trailing zero decimal, so 2.0 prints as "2" and 2.25 prints
            // as "2.3".
            var result = string.Format("{0:0.#} {1}", length, sizes[order]);
            return result;
        }

        public RecipientViewModel From
        {
            get
            {
                return from;
            }
            set
            {
                if (value != from)
                {
                    from = value;
                    RaisePropertyChanged(nameof(From));
                }
            }
        }

        public RecipientViewModel Sender
        {
            get
            {
                return sender;
            }
            set
            {
                if (value != sender)
                {
                    sender = value;
                    RaisePropertyChanged(nameof(Sender));
                }
            }
        }

        /// <summary>
        /// Fetches the message with its addresses and parts, which LoadMessageDetails needs for
        /// recipients and attachments.
        /// </summary>
        MailMessageSummary LoadMessage(IMailAccount mailAccount, ulong messageId)
        {
            return mailAccount.MailMessages.GetWithAddressesAndParts(messageId);
        }

        /// <summary>
        /// Fills the header from the summary: the subject (translated when allowed), sender and
        /// From, the recipient lists, the date, the avatar colour and initials, and then starts
        /// attachment loading. It needs MailMessage set, since the translation lookup and the
        /// recipient view models read it.
        /// </summary>
        private void LoadMessageDetails(MailMessageSummary mailSummary)
        {
            var mailAccount = mailApplication.GetAccount<IMailAccount>(CurrentAccount);
            if (mailAccount != null && mailSummary != null)
            {
                this.folderId = mailSummary.FolderId;
                // Premium users with an active translation see the translated subject; everyone
                // else sees the original.
                if(CurrentUserViewModel.IsPremium && mailAccount.Translations.HasActiveTranslation(mailSummary.Id))
                {
                    var translation = mailAccount.Translations.GetTranslation(MailMessage.Id);
                    Subject = translation.Subject;
                }
                else
                {
                    Subject = mailSummary.Subject;
                }
                // Falls back to the first Sender address when there is no From address; a null
                // result shows the missing-address text.
                var fromAddress = mailSummary.From.FirstOrDefault() ?? mailSummary.Sender.FirstOrDefault();
                From = CreateAddressViewModel(fromAddress);

                var senderAddress = mailSummary.Sender.FirstOrDefault();
                if (fromAddress != null && senderAddress != null
                                        && string.Compare(senderAddress.Address, fromAddress.Address, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    Sender = CreateAddressViewModel(senderAddress);
                }
                else
                {
                    Sender = null;
                }

                // Each list is cleared and rebuilt, so recipients of the previous message never
                // remain.
                FillAddressViewModels(To, mailSummary.To);
                FillAddressViewModels(Cc, mailSummary.Cc);
                FillAddressViewModels(Bcc, mailSummary.Bcc);

                Date = mailSummary.LocalDeliveryDate;

                // Folder options decide which address cache supplies the avatar.
                var options = (mailAccount?.Folders.GetFolder(mailSummary.FolderId)).GetOptions();
                // Folders that show senders take the avatar from the sender cache, other folders
                // from the recipient cache.
                var cache = options.HasFlag(FolderOptions.ShowSenders) ? mailSummary.SenderCache : mailSummary.ToCache;
                // A null cache leaves the previous colour and initials in place.
                if (cache != null)
                {
                    // The cache may hold several addresses joined by the separator; empty pieces
                    // are dropped.
                    var addresses = cache.Split(new string[] { OfficeSuite.Mail.Common.Constants.StringConstants.MailboxAddressSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    // When the split yields nothing, the whole cache string is used for the
                    // initials.
                    var address = addresses.Length > 0 ? addresses[0] : cache;

                    // The colour is derived from the whole cache string, while the initials come
                    // from the first address only.
                    ProfileColor = profileUtils.GetProfileColorBrush(cache);
                    Initials = profileUtils.ExtractInitialsFromName(address);
                }

                // A fresh source per load; Load cancels it when the next message replaces this
                // one.
                loadAttachmentsCancellationTokenSource = new CancellationTokenSource();

                FillAttachments(mailSummary.Attachments.Select(a => new OfficeSuite.Mail.Core.AccountMessagePart(mailAccount.Account, a)).ToList(),
                    loadAttachmentsCancellationTokenSource.Token);

            }
            else
            {
                logger.LogWarn($"LoadMessageDetails: message with id={mailSummary?.Id} not found.");
            }
        }

        /// <summary>
        /// Replaces the contents of a bound collection in place, so views bound to To, Cc or Bcc
        /// keep their binding.
        /// </summary>
        private void FillAddressViewModels(ObservableCollection<RecipientViewModel> viewModels, IEnumerable<MailMessageSummaryAddress> addresses)
        {
            viewModels.Clear();

            foreach (var address in addresses)
            {
                viewModels.Add(CreateAddressViewModel(address));
            }
        }

        /// <summary>
        /// A null address still yields a row, with no name and the localized missing-address text
        /// as the address.
        /// </summary>
        private RecipientViewModel CreateAddressViewModel(MailMessageSummaryAddress sender)
        {
            return new RecipientViewModel(id: null, MailMessage.Account, sender?.Name, sender != null ? sender.Address : OfficeStrings.OSM_AddressMissing);
        }

        /// <summary>
        /// DateText is derived from Date, so both are announced together.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                if (date != value)
                {
                    date = value;
                    RaisePropertyChanged(nameof(Date));
                    RaisePropertyChanged(nameof(DateText));
                }
            }
        }

        /// <summary>
        /// Uses the full date and time pattern of the current culture.
        /// </summary>
        public string DateText
        {
            get => this.Date.ToString("F", System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Recomputed on each read; the constructor's collection handlers raise the change
        /// notifications.
        /// </summary>
        public bool HasCc => this.Cc.Any();
        public bool HasBcc => this.Bcc.Any();

        public MatchCollection MatchesSubject
        {
            get
            {
                return matchesSubject;
            }
            set
            {
                matchesSubject = value;
                RaisePropertyChanged(nameof(MatchesSubject));
            }
        }

        public MatchCollection MatchesFrom
        {
            get
            {
                return matchesFrom;
            }
            set
            {
                matchesFrom = value;
                RaisePropertyChanged(nameof(MatchesFrom));
            }
        }

        public MatchCollection MatchesSender
        {
            get
            {
                return matchesSender;
            }
            set
            {
                matchesSender = value;
                RaisePropertyChanged(nameof(MatchesSender));
            }
        }


        /// <summary>
        /// MessageSelected follows this property: true while a viewer context exists, false after
        /// the pane is cleared.
        /// </summary>
        public MailViewerContext MailViewerContext
        {
            get
            {
                return mailViewerContext;
            }
            set
            {
                mailViewerContext = value;
                // Both notifications are raised on every set, even when the value is unchanged.
                MessageSelected = mailViewerContext != null;
                RaisePropertyChanged(nameof(MailViewerContext));
                RaisePropertyChanged(nameof(MessageSelected));
            }
        }

        /// <summary>
        /// Shows the loading text while attachments are loading, otherwise the count and total
        /// size, for example "3 Attachments (1.5 KB)", using the localized word.
        /// </summary>
        public string TotalAttachmentsText
        {
            get
            {
                if (loadingAttachments)
                {
                    return QuareFen.Localization.Resources.SharedStrings.OSM_Loading;
                }

                return $"{Attachments.Count} {OfficeStrings.OSM_Attachments} ({TotalAttachmentsSize})";
            }
        }

        /// <summary>
        /// Supplied by the view. The translation result handlers move from the old viewer to the
        /// new one, so only the current viewer can report translations here.
        /// </summary>
        public IMailViewerInteractions MailViewerInteractions
        {
            get => mailViewerInteractions;
            set
            {
                if (mailViewerInteractions != null)
                {
                    mailViewerInteractions.TranslationSuccessful -= MailViewerInteractions_TranslationSuccessful;
                    mailViewerInteractions.TranslationFailed -= MailViewerInteractions_TranslationFailed;
                    mailViewerInteractions.TranslatedContentAvailable -= MailViewerInteractions_TranslatedContentAvailable;
                }

                mailViewerInteractions = value;

                if (mailViewerInteractions != null)
                {
                    mailViewerInteractions.TranslationSuccessful += MailViewerInteractions_TranslationSuccessful;
                    mailViewerInteractions.TranslationFailed += MailViewerInteractions_TranslationFailed;
                    mailViewerInteractions.TranslatedContentAvailable += MailViewerInteractions_TranslatedContentAvailable;
                }
            }
        }

        /// <summary>
        /// Marks the content as translated and clears any earlier failure reason, through the
        /// dispatcher so the change runs on its thread.
        /// </summary>
        private void MailViewerInteractions_TranslationSuccessful(object sender, EventArgs e)
        {
            if (TranslationViewModel is not null)
            {
                dispatcher.InvokeAsync(() =>
                {
                    TranslationViewModel.IsTranslated = true;
                    TranslationViewModel.LanguageTranslationFailedReason = LanguageTranslationFailedReason.None;
                });
            }
        }

        /// <summary>
        /// Records the failure reason, restores the language selection, re-enables translation here
        /// and in other instances, and shows an error dialog. The dialog has an empty message for
        /// reasons without a specific text.
        /// </summary>
        private void MailViewerInteractions_TranslationFailed(object sender, LanguageTranslationFailedReason e)
        {
            dispatcher.InvokeAsync(() =>
            {
                // Skipped entirely after Cleanup, because the callback can run after shutdown has
                // started.
                if (!cleanedUp)
                {
                    if (TranslationViewModel is not null)
                    {
                        TranslationViewModel.LanguageTranslationFailedReason = e;
                        SelectTranslationLanguage();
                    }
                    this.translateCanExecute = true;
                    TranslateCommand?.RaiseCanExecuteChanged();
                    // Publishing TranslationFinished re-enables TranslateCommand in other
                    // instances showing this message.
                    this.translationObserver.OnNext(new MailMessageTranslationEventArgs(this,
                        new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                        MailMessageTranslationEventStatus.TranslationFinished));
                    // Chooses the dialog text for the three known reasons; any other reason gets
                    // an empty message under the standard title.
                    var message = e switch
                    {
                        LanguageTranslationFailedReason.RemoteServiceError => OfficeStrings.OSM_Translation_TranslationErrorDialogMessage,
                        LanguageTranslationFailedReason.MaxSymbolsPerMailLimitReached => OfficeStrings.OSM_Translation_TranslationErrorDialogMessageOnMaxSymbolsPerMailLimitExceeded,
                        LanguageTranslationFailedReason.MaxSymbolsPerUserLimitReached => OfficeStrings.OSM_Translation_TranslationErrorDialogMessageOnLimitsExceeded,
                        _ => string.Empty
                    };

                    var notification = new Notification(OfficeStrings.OSM_Translation_TranslationErrorDialogTitle, message);
                    // The dialog is raised without being awaited, so this callback does not wait
                    // for the user to close it.
                    TranslationErrorInteraction?.RaiseAsync(notification);
                }
            });
        }

        /// <summary>
        /// Stores the translated subject and body for the message, reloads to show them, re-enables
        /// translation, and tells other instances that translation finished and translated content
        /// is shown.
        /// </summary>
        private void MailViewerInteractions_TranslatedContentAvailable(object sender, TranslatedContentEventArgs e)
        {
            dispatcher.InvokeAsync(() =>
            {
                if (!cleanedUp && MailMessage is not null)
                {
                    var account = mailApplication.GetAccount<IMailAccount>(MailMessage.Account);
                    if (account is not null)
                    {
                        // Saving before Reload matters: Reload reads the stored active translation
                        // to pick the subject.
                        account.Translations.SaveTranslatedContent(MailMessage.Id, e.ToLanguage, e.Subject, e.Content);
                        Reload();
                        this.translateCanExecute = true;
                        TranslateCommand?.RaiseCanExecuteChanged();
                        this.translationObserver.OnNext(new MailMessageTranslationEventArgs(this,
                            new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                            MailMessageTranslationEventStatus.TranslationFinished));
                        // Announced after TranslationFinished, so other instances re-enable their
                        // command before reloading the translated content.
                        this.translationObserver.OnNext(
                            new MailMessageTranslationEventArgs(this, new AccountItem(MailMessage.Account, (int)MailMessage.Id),
                                MailMessageTranslationEventStatus.TranslatedContentShown));
                    }
                }
            });
        }

        /// <summary>
        /// Lets base-class operations act on the account resolved in Load.
        /// </summary>
        protected override Account CurrentAccount => currentAccount;

        public double ZoomLevel
        {
            get
            {
                return zoomLevel;
            }
            set
            {
                // Uses a tolerance comparison so that tiny floating-point differences do not raise
                // notifications.
                if (!DoubleUtil.AreClose(zoomLevel, value))
                {
                    zoomLevel = value;
                    RaisePropertyChanged(nameof(ZoomLevel));
                }
            }
        }

        public UrlChangeHandlerViewModel UrlChangeHandler { get; }

        /// <summary>
        /// Applies the context's search terms: body terms go to the viewer as a regex, and header
        /// fields, recipients and attachments get per-field match collections. It reads
        /// viewContext, so it must run after Load has set it.
        /// </summary>
        public void Highlight()
        {
            MailViewerInteractions?.HighlightRegex((viewContext.Highlights?.GetHighlights("content",
                    "contents", "body"))
                .GetRegexJavascript());

            // From and Sender both match against the "from" terms, since either line may show the
            // searched name.
            MatchesFrom = SearchKeywordsUtils.GetMatches(From?.DisplayName, viewContext.Highlights?.GetHighlights("from"));

            MatchesSender = SearchKeywordsUtils.GetMatches(Sender?.DisplayName, viewContext.Highlights?.GetHighlights("from"));

            MatchesSubject = SearchKeywordsUtils.GetMatches(Subject, this.viewContext.Highlights?.GetHighlights("subject"));

            // Each recipient row stores its matches together with the text they were computed on,
            // so the view can mark the hits.
            foreach (var item in To)
            {
                var matchTo = SearchKeywordsUtils.GetMatches(item.DisplayName, viewContext.Highlights?.GetHighlights("to"));

                item.Matches = new HighlightMatches() { Collection = matchTo, HighlightedText = item.DisplayName };
            }

            foreach (var item in Cc)
            {
                var matchCc = SearchKeywordsUtils.GetMatches(item.DisplayName, viewContext.Highlights?.GetHighlights("cc"));

                item.Matches = new HighlightMatches() { Collection = matchCc, HighlightedText = item.DisplayName };
            }

            foreach (var item in Bcc)
            {
                var matchBcc = SearchKeywordsUtils.GetMatches(item.DisplayName, viewContext.Highlights?.GetHighlights("bcc"));

                item.Matches = new HighlightMatches() { Collection = matchBcc, HighlightedText = item.DisplayName };
            }

            // Attachments compute their own matches from the "attachment" terms.
            foreach (var attachment in this.Attachments)
            {
                attachment.GenerateHighlightMatches(viewContext.Highlights?.GetHighlights("attachment"));
            }
        }

        /// <summary>
        /// Moves the policy-change handler to the new security view model, so only the current
        /// message's policy triggers a reload.
        /// </summary>
        public MailMessageSecurityViewModel MailMessageSecurityViewModel
        {
            get => mailMessageSecurityViewModel;
            set
            {
                if (value != this.mailMessageSecurityViewModel)
                {
                    if (this.mailMessageSecurityViewModel != null)
                    {
                        mailMessageSecurityViewModel.SecurityPolicyChanged -= MailMessageSecurityViewModel_SecurityPolicyChanged;
                    }

                    this.mailMessageSecurityViewModel = value;

                    if (this.mailMessageSecurityViewModel != null)
                    {
                        mailMessageSecurityViewModel.SecurityPolicyChanged += MailMessageSecurityViewModel_SecurityPolicyChanged;
                    }

                    RaisePropertyChanged(nameof(MailMessageSecurityViewModel));
                }
            }
        }

        public MailMessageActionsViewModel MailMessageActions
        {
            get => mailMessageActions;
            set
            {
                if (mailMessageActions != value)
                {
                    mailMessageActions = value;
                    RaisePropertyChanged(nameof(MailMessageActions));
                }
            }
        }

        /// <summary>
        /// Sets the client flag that always applies the rendering security policy, then reloads so
        /// the viewer uses it.
        /// </summary>
        private void MailMessageSecurityViewModel_SecurityPolicyChanged(object sender, EventArgs e)
        {
            // Reload the message to update the rendering aggressive mode flag.
            if (MailMessage is not null)
            {
                MailMessage.UpdateClientFlags(ClientFlags.AlwaysApplyRenderingSecurityPolicy, ClientFlags.None);
                Reload();
            }
        }

        /// <summary>
        /// Lets the owner refresh the message action commands after outside state changes.
        /// </summary>
        public void UpdateCommands()
        {
            MailMessageActions?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Saves each calendar part of the context's message through the calendar file opener.
        /// Returns true if at least one part was saved, and false when the account is missing, the
        /// feature is locked or there are no parts.
        /// </summary>
        protected async Task<bool> TryImportCalendarParts()
        {
            var success = false;
            var mailAccount = this.mailApplication.GetAccount<IMailAccount>(viewContext.SourceAccount);
            if (mailAccount != null && !MiraLor.EldaNix.Current.FeatureIsLocked("Open ICS"))
            {
                var attachements = mailAccount.MessageParts.GetCalendarParts(viewContext.MailMessage.Id);

                foreach (var attachement in attachements)
                {
                    // Parts are read one at a time; a failure stops the loop and the exception
                    // reaches the caller.
                    var file = await mailAccount.MessageParts.GetContentStream(attachement.Id);
                    this.calendarFileOpener.SaveCalendarFile(SourceAccount, file);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Adds the failed-outbox warning when the tracker reports the shown message's account and
        /// id; activities without a message id are ignored.
        /// </summary>
        private void ActivityTracker_FailedOutboxMessageActivityAdded(object sender, ActivityAddedEventArgs e)
        {
            if (MailMessage is not null && e.ActivityInfo.Account == MailMessage.Account)
            {
                if (e.ActivityInfo.MessageId.HasValue)
                {
                    if (e.ActivityInfo.MessageId.Value == MailMessage.Id)
                    {
                        InfoMessages.Add(new InfoMessageData()
                        {
                            Message = InfoMessage.FailedOutboxMessage,
                            MessageType = InfoMessageType.Warning
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first failed-outbox warning when the tracker clears that state for the shown
        /// message.
        /// </summary>
        private void ActivityTracker_FailedOutboxMessageActivityRemoved(object sender, ActivityAddedEventArgs e)
        {
            if (MailMessage is not null && e.ActivityInfo.Account == MailMessage.Account)
            {
                if (e.ActivityInfo.MessageId.HasValue)
                {
                    if (e.ActivityInfo.MessageId.Value == MailMessage.Id)
                    {
                        var infoMessage = InfoMessages.FirstOrDefault(x => x.Message == InfoMessage.FailedOutboxMessage);
                        if (infoMessage != null)
                        {
                            InfoMessages.Remove(infoMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads when a rebuild includes the shown message, so the pane re-reads the rebuilt
        /// data.
        /// </summary>
        private void OnMailMessagesRebuilt(object sender, MailMessagesRebuilt mailMessagesRebuilt)
        {
            if (MailMessage is not null)
            {
                // The id is cast to int to match the AccountItem key used for the rebuilt ids.
                var account = new AccountItem(MailMessage.Account, (int)MailMessage.Id);
                if (mailMessagesRebuilt.Ids.Contains(account))
                {
                    Reload();
                }
            }
        }

        /// <summary>
        /// Marks messages as read either at once or after a delay. The caller passes the
        /// cancellation source, and the delayed task disposes it when it ends.
        /// </summary>
        private class MarkMessageAsSeen
        {
            private readonly IMailApplication mailApplication;
            private readonly MailDetailsViewModel mailDetailsViewModel;

            public MarkMessageAsSeen(IMailApplication mailApplication, MailDetailsViewModel mailDetailsViewModel)
            {
                this.mailApplication = mailApplication;
                this.mailDetailsViewModel = mailDetailsViewModel;
            }

            /// <summary>
            /// The delay in seconds before a viewed unread message is marked read; 0 makes Load
            /// mark it at once.
            /// </summary>
            public double WaitBeforeSetUnseenDelay { get; set; }

            /// <summary>
            /// Cancels the pending delayed mark when the shown message changes or either message is
            /// null. The same account and id keep the timer running.
            /// </summary>
            public void CancelDelayedSeenIfNeeded(MailMessageViewModel oldMessage, MailMessageViewModel newMessage, CancellationTokenSource cancellationTokenSource)
            {
                if (newMessage is null || oldMessage is null || newMessage.Account != oldMessage.Account || newMessage.Id != oldMessage.Id)
                {
                    CancelDelayedSeen();

                    void CancelDelayedSeen()
                    {
                        try
                        {
                            // Only a source that is not yet cancelled is cancelled. A source
                            // already disposed by a finished delay task throws
                            // ObjectDisposedException, which is ignored here.
                            if (cancellationTokenSource?.IsCancellationRequested == false)
                            {
                                cancellationTokenSource?.Cancel();
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Waits the configured delay and then marks the message read unless it was cancelled.
            /// Cancellation and disposal end the task quietly, and the source is always disposed
            /// when the task ends.
            /// </summary>
            public async Task SetAsSeenAfterDelay(MailMessageViewModel message, CancellationTokenSource cancellationTokenSource)
            {
                try
                {
                    // Example: a delay of 2.5 waits 2.5 seconds; cancelling the token ends the
                    // wait early with OperationCanceledException.
                    await Task.Delay(TimeSpan.FromSeconds(WaitBeforeSetUnseenDelay), cancellationTokenSource.Token);

                    // Checked again because cancellation can arrive just as the delay completes.
                    if (!cancellationTokenSource.IsCancellationRequested)
                    {
                        await SetAsSeen(message);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    cancellationTokenSource?.Dispose();
                }
            }

            /// <summary>
            /// Sets the message's Unread flag to false, then raises SetAsSeenInteraction so the
            /// view can respond. Messages that are null or already read are left alone.
            /// </summary>
            public async Task SetAsSeen(MailMessageViewModel message)
            {
                if (message is not null && message.Unread)
                {
                    message.Unread = false;

                    await mailDetailsViewModel.SetAsSeenInteraction.RaiseAsync();
                }
            }
        }
    }
}
