/*
 * Drives the detail pane for a single selected message. Load runs only when the account or message
 * id changes. It cancels any pending attachment load and reads the summary from the account store,
 * or from the temporary store when there is no account. From it, Load fills the sender,
 * recipients, date, profile initials and color, and attachments, then builds the MailViewerContext
 * that feeds the body viewer. Search options produce regex matches for the header fields and the
 * attachments. Commands save all attachments to a chosen folder and open links, asking for
 * confirmation first when a link is marked dangerous.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using CefSharp;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;
using MiraLor.Localization;
using OfficeSuite.Cef;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Framework.Wpf.Prism;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Infrastructure;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.MailViewer;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Extensions;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.ReactiveExtensions;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using Prism.Interactivity.InteractionRequest;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
	public class MailDetailsViewModel : MailBaseViewModel<MailDetailsViewModel>, ILoadNotificatable
	{
        public IConfirmationDialogInteraction ConfirmationDialogInteraction { get; private set; }
        public IOpenFolderDialogInteraction OpenFolderDialogInteraction { get; private set; }

		public MailDetailsViewModel(
			IApplication application,
			ILogger logger,
			IEmptyValidator validator,
			IMessageBroker messageBroker,
			IGlobalSettings settings,
			IInputOutputService intputOutputService,
			IProfileUtils profileUtils,
			ILocalization localization,
			Func<MailMessagePart, IMailAccount, MailAttachmentViewModel> mailAttachemtViewModelFactory,
			IExceptionHelper exceptionHelper,
			IDispatcher dispatcher,
            IImageLoader imageLoader,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
            ITempMailMessageLoader tempMailMessageLoader)
             : base(
                    application,
                    validator,
                    logger,
                    settings,
                    intputOutputService,
                    localization,
                    exceptionHelper,
                    imageLoader,
                    mailAttachemtViewModelFactory,
                    mailMessageSummaryViewModelFactory,
                    mailMessageViewModelFactory)
		{
			MessengerInstance = messageBroker;
            this.profileUtils = profileUtils;
            this.dispatcher = dispatcher;
            this.tempMailMessageLoader = tempMailMessageLoader;

            // ToFull, CcFull, BccFull, HasCc and HasBcc are computed from the collections with no
            // backing fields, so every collection change has to raise them explicitly.
            To.CollectionChanged += (sender, args) => RaisePropertyChanged("ToFull");
            Cc.CollectionChanged += (sender, args) => { RaisePropertyChanged("CcFull"); RaisePropertyChanged("HasCc"); };
            Bcc.CollectionChanged += (sender, args) => { RaisePropertyChanged("BccFull"); RaisePropertyChanged("HasBcc"); };


            // The details view only shows attachments, so they cannot be removed here.
            this.CanRemoveAttachments = false;

            // The command is enabled only while attachments exist. RaiseAttachmentRelatedEvents
            // re-evaluates this when the list changes.
            DownloadAllCommand = new RelayCommand(OnDownloadAll, () => Attachments.Count > 0);
            OpenUrlCommand = new RelayCommand<UrlChangingEventArgs>(OnOpenUrl);

            this.ConfirmationDialogInteraction = new ConfirmationDialogInteraction();
            this.OpenFolderDialogInteraction = new OpenFolderDialogInteraction();
		}

        /// <summary>
        /// This is async void, so every failure must be caught here. A failure becomes an error
        /// dialog instead of an exception.
        /// </summary>
        private async void OnOpenUrl(UrlChangingEventArgs openUrlEventArgs)
        {
            string displayPath = null;
            
            try
            {
                var uri = new Uri(openUrlEventArgs.Url);

                // For UNC links the dialogs show the local path form, for example a backslash
                // server share path, instead of the file URI.
                displayPath = uri.IsUnc ? uri.LocalPath : uri.OriginalString;

                if (openUrlEventArgs.IsDangerous)
                {
                    DialogConfirmation confirmation = new DialogConfirmation
                    {
                        Title = localization.Localize("OSM_OpenDangerousLinkDialogCaption"),
                        Content = string.Format(localization.Localize("OSM_OpenDangerousLinkDialogMessage"), displayPath)
                    };

                    // The default is No, and the check below reads the value straight after
                    // ShowDialog. The link opens only if the callback has set Yes by then.
                    MessageBoxResult openConfirmed = MessageBoxResult.No;

                    this.ConfirmationDialogInteraction.ShowDialog(confirmation, c => openConfirmed = c.ConfirmResult);

                    if (openConfirmed != MessageBoxResult.Yes)
                        return;
                }

                // The URL is handed to the shell on a worker thread so the UI is not blocked while
                // the target starts.
                await Task.Run(() => Process.Start(uri.ToString()));
            }
            catch (Exception ex)
            {
                // If the Uri constructor threw, displayPath is still null and the raw Url is
                // shown. The dialog is dispatched to the UI thread and not awaited.
                this.dispatcher.InvokeAsync(() => this.ShowOpenLinkErrorDialog(displayPath ?? openUrlEventArgs.Url)).Forget(logger);
            }
        }

        private void ShowOpenLinkErrorDialog(string url)
        {
            Notification notification = new Notification
            {
                Title = localization.Localize("OSM_ErrorDialogCaption"),
                Content = string.Format(localization.Localize("OSM_OpenLinkMissingMessage"), url)
            };
            this.ErrorDialogInteraction.ShowDialog(notification);
        }

		public void Loaded()
		{
		}

        public IContentProvider ContentProvider { get; set; }

		public RelayCommand<UrlChangingEventArgs> OpenUrlCommand { get; set; }

        public bool MessageSelected { get; set; }

		/// <summary>
		/// While surpressAttachmentsEvents is set, none of these notifications fire, including the
		/// base class's.
		/// </summary>
		protected override void RaiseAttachmentRelatedEvents()
		{
			if (!this.surpressAttachmentsEvents)
			{
				this.RaisePropertyChanged("TotalAttachmentsSize");
				this.RaisePropertyChanged("TotalAttachmentsText");
				DownloadAllCommand.RaiseCanExecuteChanged();
				base.RaiseAttachmentRelatedEvents();
			}
		}

		public RelayCommand DownloadAllCommand { get; set; }

        /// <summary>
        /// Saves every attachment into a folder the user picks. A failed attachment is logged and
        /// marks the run as failed, and the loop moves on to the next one. One summary notification
        /// is shown at the end.
        /// </summary>
        private void OnDownloadAll()
		{

            OpenFolderDialogInteraction.ShowDialog(new OpenFolderDialogConfirmation { Title = "Select folder to download all attachments" }, async dialogConfirmation =>
            {
				if (dialogConfirmation.Result)
				{
					var folderName = dialogConfirmation.SelectedFolderName;

					// nastavit vlajku, zda všechny soubory byly uloženy v pořádku
					var allBodiesFetchedSuccessfully = true;
					// uložení všech nahraných příloh zvoleným uživatelem
					foreach (var attachment in Attachments)
					{
						// Starting from the sanitized file name, GenerateNonExistingFileName
						// supplies the name used in the target folder.
						var path = Path.Combine(folderName, new FileName(attachment.FileNameWithReplacedIllegalChars).GenerateNonExistingFileName(folderName).Name);

						Stream attachmentStream = null;
						try
						{
                            // Messages without an account come from the temporary store, so their
                            // content is read from there.
                            if (MailAccount != null)
                            {
                                attachmentStream = await MailAccount.MessageParts.GetContentStream(attachment.Id);
                            }
                            else
                            {
                                attachmentStream = await mailApplication.Temp.GetContentStream(attachment.Id);
                            }
							if (attachmentStream != null)
							{
								// uložení souboru
								await Task.Run(() =>
											   {
												   using (var fs = new FileStream(path, FileMode.Create))
													   attachmentStream.CopyTo(fs);
											   });
							}
							else
							{
								// A null stream counts as a failed fetch, just as an exception
								// does.
								allBodiesFetchedSuccessfully = false;
							}
						}
						catch (Exception e)
						{
							logger.LogException(e);
							allBodiesFetchedSuccessfully = false;

						}
						finally
						{
							// The content stream is disposed whether or not the copy succeeded.
							if (attachmentStream != null)
								attachmentStream.Dispose();
						}
					}

					if (allBodiesFetchedSuccessfully)
					{
						var notification = new Notification
						{
							Title = localization.Localize("OSM_DownloadCompletedCaption"),
							Content = localization.Localize("OSM_DownloadCompletedMessage")
						};
						this.NotificationDialogInteraction.ShowDialog(notification);
					}
					else
					{
						var notification = new Notification
						{
							Title = localization.Localize("OSM_ErrorDialogCaption"),
							Content = localization.Localize("OSM_CannotDownloadOneOfTheAttachmentContentsErrorMessage")
						};
						this.NotificationDialogInteraction.ShowDialog(notification);
					}
				}
            });
		}

        /// <summary>
        /// Reloads only when the message or its account differs from the one shown, so reselecting
        /// the same message keeps the current state. A null context or message clears the view.
        /// </summary>
        public void Load(MailViewContext viewContext)
        {
            if (viewContext != null && viewContext.MailMessage != null)
            {
                try
                {
                    if (MailMessage == null || MailMessage.MailAccount != viewContext.MailMessage.MailAccount ||
                        MailMessage.Id != viewContext.MailMessage.Id)
                    {
                        // Cancels the attachment load of the previous message before a new token
                        // source is created in LoadMessageDetails.
                        loadAttachmentsCancellationTokenSource?.Cancel();

                        MailMessage = viewContext.MailMessage;
                        SearchOptions = (SearchOptions)viewContext.SearchOptions;
                        mailAccount = MailMessage.MailAccount;
						SourceAccount = viewContext.SourceAccount;

						// Must run before FillHighlightMatches, which reads the From, Subject,
						// To/Cc/Bcc and Attachments values filled here.
						LoadMessageDetails(MailMessage.MailAccount, MailMessage.Id);
                        FillHighlightMatches(SearchOptions);

                        // The viewer gets read-only content. AccountGuid is null for temporary
                        // messages, whose body comes from tempMailMessageLoader.
                        var mailContext =
                            new MailContext
                            {
                                CanEditContent = false,
                                MessageId = MailMessage.Id,
                                IsPremium = MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial,
                                AccountGuid = MailMessage.MailAccount?.Account.Guid,
                                HighlightRegex = SearchOptions.GetRegexJavascript()
                            };

                        MailViewerContext =
                            new MailViewerContext
                            {
                                MailContext = mailContext,
                                MailMessageLoader = MailMessage.MailAccount?.MailMessageLoader ?? tempMailMessageLoader
                            };
                    }
                }
                catch (OperationCanceledException e)
                {
                    logger.Log(LogType.INFO, "FetchMessage cancelled");
                }
                catch (Exception e)
                {
                    logger.LogException(e);
                }
            }
            else
            {
                // Setting a null MailViewerContext also sets MessageSelected to false and raises
                // both properties.
                MailViewerContext = null;
                MailMessage = null;
            }
        }

        private SearchOptions SearchOptions { get; set; }

        public MailMessageViewModel MailMessage
        {
            get { return mailMessage; }
            set
            {
                if (value != mailMessage)
                {
                    mailMessage = value;
                    RaisePropertyChanged("MailMessage");
                }
            }
        }

        /// <summary>
        /// Recomputes the match collections for each header field and for each attachment from the
        /// given options.
        /// </summary>
        private void FillHighlightMatches(SearchOptions searchOptions)
        {
            MatchesFrom = searchOptions.GetMatches(From.DisplayName, "from");
            MatchesSubject = searchOptions.GetMatches(Subject, "subject");

            MatchesTo = searchOptions.GetMatches(ToFull, "to");
            MatchesCc = searchOptions.GetMatches(CcFull, "cc");
            MatchesBcc = searchOptions.GetMatches(BccFull, "bcc");
            
            foreach (var attachment in Attachments)
            {
                attachment.GenerateHighlightMatches(searchOptions);
            }
        }

		/// <summary>
		/// Adds up the attachment sizes and formats the total. For example, 512 + 1024 = 1536
		/// becomes "1.5 KB".
		/// </summary>
		public string TotalAttachmentsSize
		{
			get
			{
				var size = 0;
				foreach (var attachment in Attachments)
				{
					size += attachment.Size;
				}
				return GetHumanReadableFileSize(size);
			}
		}

		public string Initials
		{
			get { return initials; }

			set
			{
				if (initials != value)
				{
					initials = value;
					RaisePropertyChanged("Initials");
				}
			}
		}

		public SolidColorBrush ProfileColor
		{
			get { return profileColor; }

			set
			{
				if (profileColor != value)
				{
					profileColor = value;
					RaisePropertyChanged("ProfileColor");
				}
			}
		}

        /// <summary>
        /// Works like the integer version but keeps one decimal place: 1536 gives "1.5 KB" and
        /// 1048576 gives "1 MB". Values of 1024 TB and more stay in TB.
        /// </summary>
        private string GetHumanReadableFileSize(double length)
        {
            var suf = new[] { "B", "KB", "MB", "GB", "TB" };
            var place = 0;

            for (; length >= 1024 && place < suf.Length - 1; place++, length /= 1024)
            {
            }

            return string.Format("{0:0.#} {1}", length, suf[place]);
        }

		public MailMessageAddressViewModel From
		{
			get { return from; }
			set
			{
				if (value != from)
				{
					from = value;
					RaisePropertyChanged("From");
				}
			}
		}

        /// <summary>
        /// Reads the summary with its addresses and parts. If no summary is found, a warning is
        /// logged and the previously shown fields are left unchanged.
        /// </summary>
        private void LoadMessageDetails(IMailAccount mailAccount, int messageId)
        {
            MailMessageSummary summary = null;
            if (mailAccount != null)
                summary = mailAccount.MailMessages.GetWithAddressesAndParts(messageId);
            else
                summary = this.mailApplication.Temp.GetWithAddressesAndParts(messageId);


            if (summary != null)
            {
                folderId = summary.FolderId;
                Subject = summary.Subject;
                // The first Sender address is preferred, then the first From address. If neither
                // exists, the sender is null and is shown as a placeholder.
                MailMessageSummaryAddress sender = null;
                var senders = summary.Sender.ToList();
                if (senders.Count >= 1)
                {
                    sender = senders[0];
                }
                if (sender == null)
                {
                    var froms = summary.From.ToList();
                    if (froms.Count >= 1)
                    {
                        sender = froms[0];
                    }
                }

                From = this.CreateAddressViewModel(sender);
                FillAddressViewModels(To, summary.To);
                FillAddressViewModels(Cc, summary.Cc);
                FillAddressViewModels(Bcc, summary.Bcc);

                Date = summary.LocalDate;
                // Temporary messages have no folder, and the title option is worked out from a
                // null folder.
                var folder = mailAccount != null ? mailAccount.Folders.GetFolder(summary.FolderId) : null;
                titleViewOption = MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(folder);

                // The profile shown is the sender cache when titles show senders, and the
                // recipient cache otherwise.
                var userProfile = titleViewOption == TitleViewOption.Sender
                                      ? summary.SenderCache
                                      : summary.ToCache;

                if (userProfile != null)
                {
                    // The initials come from the first address in the cache. The color is computed
                    // from the whole cached string, so with two entries only the first one affects
                    // the initials.
                    var addresses = userProfile.Split(new[] { StringConstants.MailboxAddressSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    var profileAddress = addresses.Length > 0 ? addresses[0] : userProfile;

                    ProfileColor = profileUtils.GetProfileColorBrush(userProfile);
                    Initials = profileUtils.ExtractInitialsFromName(profileAddress);
                }

                // The new token source is the one Load cancels when another message is selected.
                // FillAttachments receives its token.
                loadAttachmentsCancellationTokenSource = new CancellationTokenSource();
                FillAttachments(mailAccount,
                    summary.Attachments.Select(a => a).ToList(),
                    loadAttachmentsCancellationTokenSource.Token);

            }
            else
            {
                this.logger.Log(LogType.WARNING, string.Format("LoadMessageDetails: message with id={0} not found.", messageId));
            }
        }

		/// <summary>
		/// Clears the collection and then adds each address. Every change fires CollectionChanged,
		/// which refreshes the joined text properties.
		/// </summary>
		private void FillAddressViewModels(ObservableCollection<MailMessageAddressViewModel> viewModels, IEnumerable<MailMessageSummaryAddress> addresses)
		{
			viewModels.Clear();
			foreach (var address in addresses)
			{
				viewModels.Add(CreateAddressViewModel(address));
			}
		}

		/// <summary>
		/// A null address gives a view model with no name, the localized missing-address text, and
		/// a false flag.
		/// </summary>
		private MailMessageAddressViewModel CreateAddressViewModel(MailMessageSummaryAddress sender)
		{
			return new MailMessageAddressViewModel(sender?.Name, sender != null ? sender.Address : localization.Localize("OSM_AddressMissing"), sender != null);
		}

		/// <summary>
		/// DateText is derived from Date, so both are raised together.
		/// </summary>
		public DateTime Date
		{
			get { return date; }
			set
			{
				if (date != value)
				{
					date = value;
					RaisePropertyChanged("Date");
					RaisePropertyChanged("DateText");
				}
			}
		}

		public string DateText
		{
			// The "F" pattern gives the full long date and time in the current UI culture.
			get { return Date.ToString("F", System.Globalization.CultureInfo.CurrentCulture); }
		}

		/// <summary>
		/// Joins the display names with "; ", for example "Ann; Bob". The same text is searched
		/// when the To matches are built.
		/// </summary>
		public string ToFull
		{
			get
			{
				return string.Join("; ", To.Select(x => x.DisplayName).ToArray());
			}
		}

		public string CcFull
		{
			get
			{
				return string.Join("; ", Cc.Select(x => x.DisplayName).ToArray());
			}
		}

		public string BccFull
		{
			get
			{
				return string.Join("; ", Bcc.Select(x => x.DisplayName).ToArray());
			}
		}

		public bool HasCc
		{
			get
			{
				return Cc.Any();
			}
		}

		public bool HasBcc
		{
			get
			{
				return Bcc.Any();
			}
		}

		/// <summary>
		/// Unlike the other setters here, the match setters raise a change even when the value is
		/// the same.
		/// </summary>
		public MatchCollection MatchesSubject
		{
			get { return matchesSubject; }
			set
			{
				matchesSubject = value;
				RaisePropertyChanged("MatchesSubject");
			}
		}

		public MatchCollection MatchesFrom
		{
			get { return matchesFrom; }
			set
			{
				matchesFrom = value;
				RaisePropertyChanged("MatchesFrom");
			}
		}

		public MatchCollection MatchesTo
		{
			get { return matchesTo; }
			set
			{
				matchesTo = value;
				RaisePropertyChanged("MatchesTo");
			}
		}

		public MatchCollection MatchesCc
		{
			get { return matchesCc; }
			set
			{
				matchesCc = value;
				RaisePropertyChanged("MatchesCc");
			}
		}

		public MatchCollection MatchesBcc
		{
			get { return matchesBcc; }
			set
			{
				matchesBcc = value;
				RaisePropertyChanged("MatchesBcc");
			}
		}

        /// <summary>
        /// MessageSelected is derived from this property, so the setter updates and raises both.
        /// </summary>
        public MailViewerContext MailViewerContext
        {
            get { return mailViewerContext; }
            set
            {
                mailViewerContext = value;
                MessageSelected = mailViewerContext != null;
                RaisePropertyChanged("MailViewerContext");
                RaisePropertyChanged("MessageSelected");
            }
        }

        /// <summary>
        /// Replaced on each message load. The previous instance is cancelled in Load.
        /// </summary>
        private CancellationTokenSource loadAttachmentsCancellationTokenSource;
		private readonly IProfileUtils profileUtils;
	    private readonly ITempMailMessageLoader tempMailMessageLoader;
        private TitleViewOption titleViewOption;
        private IDispatcher dispatcher;
        private int folderId;
        private MailMessageViewModel mailMessage;
        private string initials;
        private SolidColorBrush profileColor;
        private MailMessageAddressViewModel from;
        private DateTime date;
        private MatchCollection matchesSubject;
        private MatchCollection matchesFrom;
        private MatchCollection matchesTo;
        private MatchCollection matchesCc;
        private MatchCollection matchesBcc;
        private MailViewerContext mailViewerContext;
        /// <summary>
        /// This backs the MailAccount override. A null value means the message lives in the
        /// temporary store.
        /// </summary>
        private IMailAccount mailAccount;

        /// <summary>
        /// While loadingAttachments is set, this shows a loading text. Otherwise it shows the
        /// count, the localized word for attachments, and the total size in parentheses.
        /// </summary>
        public string TotalAttachmentsText
		{
			get
			{
				return loadingAttachments
						? localization.Localize("OSM_LoadingAttachments")
						: string.Format("{0} {1} ({2})", Attachments.Count, localization.Localize("OSM_Attachments"), TotalAttachmentsSize);
			}
		}

		public IMailViewerInteractions MailViewerInteractions { get; set; }

		protected override IMailAccount MailAccount => mailAccount;

		/// <summary>
		/// Sends the JavaScript regex to the body viewer, then refreshes the header and attachment
		/// matches. MailViewerInteractions must already be assigned.
		/// </summary>
		public void Highlight(SearchOptions searchOptions)
		{
			MailViewerInteractions.HighlightRegex(searchOptions.GetRegexJavascript());

			FillHighlightMatches(searchOptions);
		}
	}
}
