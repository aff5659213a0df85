/*
 * Hosts the mail viewer control (`mailViewer`) and connects it to the mail details view model.
 * When the view loads, it makes the viewer visible and binds the host window's commands. A
 * standalone `MailViewerWindow` binds the full message command set from its own view model; any
 * other host binds only Print and OpenLink from this view's `DataContext`. Link navigation in the
 * viewer is passed to the details' URL handler. Interaction requests from the details view model
 * are routed through event triggers to dialogs and windows. When a different details object is
 * followed, the triggers are pointed at its requests.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Commands;
using CommonServiceLocator;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Mail.Wpf.Views
{
    /// <summary>
    /// Interaction logic for MailDetailsView.xaml
    /// </summary>
    public partial class MailDetailsView : UserControl
    {
        /// <summary>
        /// Registered with the literal name "MailViewContext" and no metadata, so its default is
        /// null.
        /// </summary>
        public static readonly DependencyProperty MailViewContextProperty =
            DependencyProperty.Register("MailViewContext", typeof(MailViewContext), typeof(MailDetailsView));

        /// <summary>
        /// Defaults to false, so buttons stay hidden unless a host sets this property.
        /// </summary>
        public static readonly DependencyProperty ButtonsVisibleProperty =
            DependencyProperty.Register(nameof(ButtonsVisible), typeof(bool), typeof(MailDetailsView),
                new PropertyMetadata(false));

        /// <summary>
        /// Used only to hand to `Forget` when the context-menu refresh task is started.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// `InitializeComponent` must run first, because the event subscriptions below need
        /// `mailViewer` to exist.
        /// </summary>
        public MailDetailsView(ILogger logger)
        {
            InitializeComponent();

            Loaded += MailDetailsView_Loaded;
            mailViewer.BrowserLoaded += MailViewer_BrowserLoaded;
            // A clicked link, or Open link, goes to the details' link handler, which opens it.
            mailViewer.UrlChanging += (sender, e) => (DataContext as MailDetailsViewModel)?.UrlChangeHandler.OpenUrlCommand.Execute(e);

            this.logger = logger;
        }

        /// <summary>
        /// Parameterless constructor for XAML use; `ServiceLocator.Current` must already be
        /// configured, or creating this view fails.
        /// </summary>
        public MailDetailsView() : this(ServiceLocator.Current.GetInstance<ILogger>())
        {
        }

        /// <summary>
        /// If the view is not inside a window, `GetWindow` returns null and nothing is focused.
        /// </summary>
        private void MailViewer_BrowserLoaded(object sender, EventArgs e)
        {
            Window.GetWindow(this)?.Focus();
        }

        /// <summary>
        /// WPF can raise `Loaded` again each time the view re-enters the visual tree, so
        /// `RegisterCommands` may run several times.
        /// </summary>
        private void MailDetailsView_Loaded(object sender, RoutedEventArgs e)
        {
            mailViewer.Visibility = Visibility.Visible;

            RegisterCommands();
        }

        private void RegisterCommands()
        {
            // This is null when the view has no host window, and then the else branch is taken.
            var window = Window.GetWindow(this);

            // Inside a `MailViewerWindow`, the commands come from the window's
            // `MailViewerViewModel`, not from this view's `DataContext`.
            if (window is MailViewerWindow)
            {
                var windowCommands = WindowCommandsProvider.GetMailViewerWindowCommands(this);
                var viewModel = window.DataContext as MailViewerViewModel;

                // Clearing first means a repeated `Loaded` replaces the earlier bindings instead
                // of adding duplicates.
                CompositeCommandBindings.Clear(this);
                // Each `Bind` gets a lambda that reads the command path when called, plus the
                // command's present value. The present-value arguments are read now, so
                // `viewModel`, `MailDetails` and `MailMessage` must be non-null here; the `!`
                // operators only silence warnings.
                CompositeCommandBindings.Bind(this, windowCommands.Print, () => mailViewer.PrintCommand, mailViewer.PrintCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.Reply,
                    () => viewModel!.MailDetails.MailMessageActions.ReplyCommand,
                    viewModel!.MailDetails.MailMessageActions.ReplyCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.ToggleFlag,
                    () => viewModel.MailDetails.MailMessage!.ToggleFlagCommand,
                    viewModel.MailDetails.MailMessage.ToggleFlagCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.ReplyAll,
                    () => viewModel.MailDetails.MailMessageActions.ReplyAllCommand,
                    viewModel.MailDetails.MailMessageActions.ReplyAllCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.Forward,
                    () => viewModel.MailDetails.MailMessageActions.ForwardCommand,
                    viewModel.MailDetails.MailMessageActions.ForwardCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.ToggleRead,
                    () => viewModel.MailDetails.MailMessage.ToggleReadCommand,
                    viewModel.MailDetails.MailMessage.ToggleReadCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.MarkAsRead,
                    () => viewModel.MailDetails.MailMessage.MarkAsReadCommand,
                    viewModel.MailDetails.MailMessage.MarkAsReadCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.MarkAsUnread,
                    () => viewModel.MailDetails.MailMessage.MarkAsUnreadCommand,
                    viewModel.MailDetails.MailMessage.MarkAsUnreadCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.MoveToJunk,
                    () => viewModel.MailDetails.MailMessage.MoveToJunkCommand,
                    viewModel.MailDetails.MailMessage.MoveToJunkCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.MoveTo,
                    () => viewModel.MailDetails.MailMessage.MoveToCommand,
                    viewModel.MailDetails.MailMessage.MoveToCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.Delete,
                    () => viewModel.MailDetails.MailMessage.DeleteCommand,
                    viewModel.MailDetails.MailMessage.DeleteCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.Archive,
                    () => viewModel.MailDetails.MailMessage.ArchiveCommand,
                    viewModel.MailDetails.MailMessage.ArchiveCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.PreviousMessage,
                    () => viewModel.MailDetails.MailMessage.PreviousMessageCommand,
                    viewModel.MailDetails.MailMessage.PreviousMessageCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.NextMessage,
                    () => viewModel.MailDetails.MailMessage.NextMessageCommand,
                    viewModel.MailDetails.MailMessage.NextMessageCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.SaveMessage,
                    () => viewModel.MailDetails.MailMessage.SaveMessageCommand,
                    viewModel.MailDetails.MailMessage.SaveMessageCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.CopyMessage,
                    () => viewModel.MailDetails.MailMessage.CopyMessageCommand,
                    viewModel.MailDetails.MailMessage.CopyMessageCommand);

                // Follows the window's details object, so requests raised by the message shown in
                // the window are handled here.
                FollowDetailsRequests(viewModel.MailDetails);
            }
            else
            {
                // Every host other than `MailViewerWindow` gets only Print and OpenLink bindings.
                // Print goes to the view model, and OpenLink goes to the viewer control.
                var windowCommands = WindowCommandsProvider.GetCommands(this);
                var viewModel = DataContext as MailDetailsViewModel;

                CompositeCommandBindings.Clear(this);
                // `viewModel` must be a non-null `MailDetailsViewModel`; the `!` does not stop the
                // `NullReferenceException` that would otherwise follow.
                CompositeCommandBindings.Bind(this, windowCommands.Print, () => viewModel!.PrintCommand, viewModel!.PrintCommand);

                CompositeCommandBindings.Bind(
                    this, windowCommands.OpenLink,
                    () => mailViewer.OpenLinkCommand,
                    mailViewer.OpenLinkCommand);

                FollowDetailsRequests(viewModel);
            }
        }

        /// <summary>
        /// All four triggers listen for an event named "Raised". They are kept as fields so their
        /// `SourceObject` can be moved to a new details object without rebuilding the trigger.
        /// </summary>
        private readonly Microsoft.Xaml.Behaviors.EventTrigger composeTrigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised");
        private readonly Microsoft.Xaml.Behaviors.EventTrigger translationErrorTrigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised");
        private readonly Microsoft.Xaml.Behaviors.EventTrigger folderTrigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised");
        private readonly Microsoft.Xaml.Behaviors.EventTrigger viewerTrigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised");
        /// <summary>
        /// These four are created by `AttachInteraction` on the first `FollowDetailsRequests` call
        /// and stay null until then.
        /// </summary>
        private Microsoft.Xaml.Behaviors.EventTrigger notificationTrigger;
        private Microsoft.Xaml.Behaviors.EventTrigger errorTrigger;
        private Microsoft.Xaml.Behaviors.EventTrigger urlConfirmationTrigger;
        private Microsoft.Xaml.Behaviors.EventTrigger urlErrorTrigger;
        /// <summary>
        /// The details object currently followed; it is kept so its handlers can be removed when
        /// another one replaces it.
        /// </summary>
        private MailDetailsViewModel composeDetails;

        /// <summary>
        /// The message actions' compose requests (reply, reply all, forward) open the compose window
        /// over this view's window; the trigger follows the actions of the message the details show.
        /// A failed translation's notice shows in a message box over the same window, and saving
        /// attachments asks for their folder in the folder picker. An attached message opens in its own viewer window, and
        /// the details' print request prints the message through the viewer's PrintCommand. The details' notices and
        /// errors (an attachment that could not be opened or saved) show in message boxes, and a vCard attachment opens
        /// in the contact window. A link that is not a web page asks Yes or No before it opens, and a link that fails to
        /// open says so.
        /// </summary>
        private void FollowDetailsRequests(MailDetailsViewModel details)
        {
            // An empty action list on `composeTrigger` marks the first call. Triggers and actions
            // are built once; later calls only move the sources further down.
            if (composeTrigger.Actions.Count == 0)
            {
                var action = new OpenComposeEmailWindowAction
                {
                    ComposeWindowService = ServiceLocator.Current.GetInstance<Windows.Services.IComposeWindowService>(),
                    AdditionalHeadersProvider = ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Core.ServiceInterfaces.IMailMessageAdditionalHeadersProvider>()
                };
                action.Attach(this);
                composeTrigger.Actions.Add(action);

                var errorAction = new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction();
                errorAction.Attach(this);
                translationErrorTrigger.Actions.Add(errorAction);

                var folderAction = new OfficeSuite.Organizer.Wpf.Actions.SelectFolderDialogAction();
                folderAction.Attach(this);
                folderTrigger.Actions.Add(folderAction);

                var viewerAction = new OpenMailViewerWindowAction
                {
                    MailViewerWindowService = ServiceLocator.Current.GetInstance<Windows.Services.IMailViewerWindowService>()
                };
                viewerAction.Attach(this);
                viewerTrigger.Actions.Add(viewerAction);

                // Adding the triggers to this view's trigger collection attaches them, so each one
                // starts listening to its `SourceObject`.
                var triggers = Microsoft.Xaml.Behaviors.Interaction.GetTriggers(this);
                triggers.Add(composeTrigger);
                triggers.Add(translationErrorTrigger);
                triggers.Add(folderTrigger);
                triggers.Add(viewerTrigger);

                // The source is passed as null here and is set at the end of this method for every
                // call, including the first.
                notificationTrigger = this.AttachInteraction(null, new ShowSimpleMessageBoxDialogAction());
                errorTrigger = this.AttachInteraction(null, new ShowSimpleMessageBoxDialogAction());
                // Only the URL confirmation box shows Yes and No buttons; the other boxes use the
                // action's default buttons.
                urlConfirmationTrigger = this.AttachInteraction(null, new ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo });
                urlErrorTrigger = this.AttachInteraction(null, new ShowSimpleMessageBoxDialogAction());
            }

            // Unsubscribing before switching stops a replaced view model from calling into this
            // view. It also means a repeat call with the same details still leaves exactly one
            // subscription.
            if (composeDetails != null)
            {
                composeDetails.PropertyChanged -= ComposeDetails_PropertyChanged;
                composeDetails.PrintInteractionRequest.Raised -= PrintInteractionRequest_Raised;
                composeDetails.OpenVCardInteractionRequest.Raised -= OpenVCardInteractionRequest_Raised;
            }
            composeDetails = details;
            if (composeDetails != null)
            {
                composeDetails.PropertyChanged += ComposeDetails_PropertyChanged;
                composeDetails.PrintInteractionRequest.Raised += PrintInteractionRequest_Raised;
                composeDetails.OpenVCardInteractionRequest.Raised += OpenVCardInteractionRequest_Raised;
            }
            // With null details, every trigger source becomes null, so no request reaches a
            // dialog. `MailMessageActions` may also be null, and it is followed later through
            // `PropertyChanged`.
            composeTrigger.SourceObject = composeDetails?.MailMessageActions?.OpenComposeEmailWindowInteraction;
            translationErrorTrigger.SourceObject = composeDetails?.TranslationErrorInteraction;
            folderTrigger.SourceObject = composeDetails?.OpenFolderDialogInteraction;
            viewerTrigger.SourceObject = composeDetails?.OpenMailViewerWindowInteraction;
            notificationTrigger.SourceObject = composeDetails?.NotificationDialogInteraction;
            errorTrigger.SourceObject = composeDetails?.ErrorDialogInteraction;
            // The `?.` only covers `composeDetails`, so a null `UrlChangeHandler` on non-null
            // details would throw here.
            urlConfirmationTrigger.SourceObject = composeDetails?.UrlChangeHandler.ConfirmationDialogInteraction;
            urlErrorTrigger.SourceObject = composeDetails?.UrlChangeHandler.ErrorDialogInteraction;
        }

        private void OpenVCardInteractionRequest_Raised(object sender, QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object> e)
        {
            // The request's context must be an `OpenVCardStreamEventArgs`; any other type throws
            // `InvalidCastException` from this cast.
            var vCard = (OpenVCardStreamEventArgs)e.Context;
            ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Wpf.ServiceInterfaces.IVCardViewer>()
                .Show(vCard.Account, vCard.VCard, Window.GetWindow(this));
            // The callback runs after `Show` returns, which completes the request for its sender.
            e.Callback(null);
        }

        private void PrintInteractionRequest_Raised(object sender, QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object> e)
        {
            // Printing runs only when the viewer has a `PrintCommand` that can execute now. The
            // callback still runs either way, so the request always completes.
            if (mailViewer.PrintCommand?.CanExecute(null) == true)
                mailViewer.PrintCommand.Execute(null);
            e.Callback(null);
        }

        /// <summary>
        /// Only a change of `MailMessageActions` re-points a trigger. The other request sources are
        /// read only in `FollowDetailsRequests`, so replacing them later on the same details is not
        /// followed.
        /// </summary>
        private void ComposeDetails_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MailDetailsViewModel.MailMessageActions))
                composeTrigger.SourceObject = composeDetails.MailMessageActions?.OpenComposeEmailWindowInteraction;
        }

        /// <summary>
        /// CLR wrapper over `MailViewContextProperty`; the value lives in the dependency property
        /// system, not in a field.
        /// </summary>
        public MailViewContext MailViewContext
        {
            get => (MailViewContext)GetValue(MailViewContextProperty);
            set => SetValue(MailViewContextProperty, value);
        }

        /// <summary>
        /// CLR wrapper over `ButtonsVisibleProperty`; unset, it reads the registered default of
        /// false.
        /// </summary>
        public bool ButtonsVisible
        {
            get => (bool)GetValue(ButtonsVisibleProperty);
            set => SetValue(ButtonsVisibleProperty, value);
        }

#pragma warning disable IDE1006
        /// <summary>
        /// Starts the asynchronous refresh of the viewer's link-command availability without
        /// awaiting it, so the menu opens without waiting. `Forget` receives the logger.
        /// </summary>
        private void BrowserContextMenu_Opening()
        {
            mailViewer.RaiseCanExecuteLinkCommandsAsync().Forget(logger);
        }
#pragma warning restore IDE1006
    }
}
