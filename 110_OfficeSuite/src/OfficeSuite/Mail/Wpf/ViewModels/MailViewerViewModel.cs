/*
 * Shows one message in a viewer window, built on the shared mail base view model. Setting Context
 * loads the message details and copies the context's source account both onto the details' message
 * and onto this view model. Assigning null only raises the change notification. MailAccount is
 * read through Context, so Context must be set before anything asks for it.
 */
using MiraLor.Localization;

using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.EventArguments;
using OfficeSuite.Mail.Wpf.Interfaces;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Framework.Wpf.Validation;
using System;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailViewerViewModel : MailBaseViewModel<MailViewerViewModel>, ICloseNotificatable
    {
        private MailViewContext context;

        public MailViewerViewModel(IApplication application,
            IGlobalSettings settings,
            IComposeValidator validator,
            ILogger logger,
            IInputOutputService ioService,
            ILocalization localization,
            IExceptionHelper exceptionHelper,
            Func<MailMessagePart, IMailAccount, MailAttachmentViewModel> mailAttachmentViewModelFactory,
            IImageLoader imageLoader,
            MailDetailsViewModel mailDetailsViewModel,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory)
            : base (application, validator, logger, settings, ioService, localization, exceptionHelper, imageLoader, mailAttachmentViewModelFactory, mailMessageSummaryViewModelFactory, mailMessageViewModelFactory)
        {
            this.MailDetails = mailDetailsViewModel;
        }

        /// <summary>
        /// Gets or sets the Context of the current VM.
        /// </summary>
        public MailViewContext Context
        {
            get => this.context;
            set
            {
                // Stored and notified even when the same context is assigned again, which loads
                // the details once more.
                this.context = value;

                if (this.context != null)
                {
                    // The source account is applied after Load, so it is set on the message that
                    // Load leaves in MailDetails.
                    this.MailDetails.Load(this.context);
                    this.MailDetails.MailMessage.SourceAccount = this.context.SourceAccount;
                    this.SourceAccount = this.context.SourceAccount;
                }

                this.RaisePropertyChanged(nameof(this.Context));
            }
        }

        protected override IMailAccount MailAccount => this.Context.MailMessage.MailAccount;

        public MailDetailsViewModel MailDetails { get; set; }

        /// <summary>
        /// Closing needs no handling here; the event args are left as they came, so the close goes
        /// ahead.
        /// </summary>
        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
