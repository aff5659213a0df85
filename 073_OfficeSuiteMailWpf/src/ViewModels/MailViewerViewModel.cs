/*
 * Backs a mail viewer. It wraps a MailDetailsViewModel whose ZoomLevel is bound from the zoom view
 * model, which starts at the saved main-window viewer zoom level. Assigning Context loads the
 * message into the details view and records its source account. The setter then raises change
 * notifications for the three Create*Notification properties, which build a new notification
 * object carrying SourceAccount on every read.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Validation;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Bindings;
using QuareFen.Wpf;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailViewerViewModel : MailBaseViewModel<MailViewerViewModel>, IAttachmentEvents, ICloseNotifiable
    {
        private MailViewContext context;
        private readonly List<IBinding> bindings = new List<IBinding>();
        private MailDetailsViewModel mailDetails;

        public MailViewerViewModel(IMailApplication application, IGlobalSettings settings, IComposeValidator validator, ILogger logger,
                                   IInputOutputService ioService, IExceptionHelper exceptionHelper,
                                   Func<SequenceNumber, MailCompositionPart, MailAttachmentViewModel> mailAttachmentViewModelFactory,
                                   IImageLoader imageLoader, MailDetailsViewModel mailDetailsViewModel,
                                   IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
                                   Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
                                   MailMessageZoomViewModel zoomViewModel,
                                   ILayoutSettings layoutSettings,
                                   IClipboard cliboard,
                                   OfficeSuite.Mail.Wpf.Core.DragAndDrop.IAsyncDataObjectFactory dataObjectFactory,
                                   ICalendarFileOpener calendarFileOpener) :
            base(application, validator, logger, settings, ioService, exceptionHelper, imageLoader, mailAttachmentViewModelFactory,
                 mailMessageSummaryViewModelFactory, mailMessageViewModelFactory, cliboard, dataObjectFactory, calendarFileOpener)
        {
            MailDetails = mailDetailsViewModel;
            ZoomViewModel = zoomViewModel;
            // The binding is kept in the list so it stays referenced for as long as this view
            // model lives.
            bindings.Add(zoomViewModel
                .BindProperty(s => s.ZoomLevel)
                .ToProperty(MailDetails, v => v.ZoomLevel));
            // Set on the zoom model after the binding, so the saved zoom level reaches the details view.
            zoomViewModel.ZoomLevel = layoutSettings.MainWindowMailViewerZoomLevel;
        }

        /// <summary>
        /// A null context skips loading and leaves SourceAccount as it was, but all notifications
        /// are still raised.
        /// </summary>
        public MailViewContext Context
        {
            get { return context; }
            set
            {
                context = value;

                if (context != null)
                {
                    MailDetails.Load(context, true);
                    // Assigned after Load, on whatever MailMessage the details view holds once
                    // loading has finished.
                    MailDetails.MailMessage.SourceAccount = context.SourceAccount;
                    SourceAccount = context.SourceAccount;
                }

                RaisePropertyChanged(nameof(Context));
                // These properties read SourceAccount, so they are raised again for bindings to
                // rebuild them with the new account.
                RaisePropertyChanged(nameof(CreateEventNotification));
                RaisePropertyChanged(nameof(CreateContactNotification));
                RaisePropertyChanged(nameof(CreateMeetingNotification));
            }
        }

        /// <summary>
        /// Reads through Context, so it needs Context to be set; with a null Context this throws
        /// NullReferenceException.
        /// </summary>
        protected override Account CurrentAccount => Context.MailMessage.Account;

        /// <summary>
        /// Raises a change only when a different instance is assigned.
        /// </summary>
        public MailDetailsViewModel MailDetails
        {
            get => mailDetails;
            set
            {
                if (mailDetails != value)
                {
                    mailDetails = value;
                    RaisePropertyChanged(nameof(MailDetails));
                }
            }
        }

        public ZoomViewModelBase ZoomViewModel { get; set; }

        /// <summary>
        /// Does nothing, so closing the window is never delayed or cancelled by this view model.
        /// </summary>
        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
        }

        /// <summary>
        /// Each read creates a new object. The meeting variant below differs only by HasAttendees
        /// being true.
        /// </summary>
        public CreateEventNotification CreateEventNotification => new CreateEventNotification
                                                                 {
                                                                     Account = SourceAccount
                                                                 };

        public CreateContactNotification CreateContactNotification => new CreateContactNotification
                                                                     {
                                                                         Account = SourceAccount
                                                                     };

        public CreateEventNotification CreateMeetingNotification => new CreateEventNotification
                                                                      {
                                                                          Account = SourceAccount,
                                                                          HasAttendees = true
                                                                      };
    }
}
