/*
 * Wraps a lightweight message summary as a list row, copying its fields into its own state at
 * construction and exposing text, date, size, initials, profile color and search-highlight matches
 * for display. Message state lives in the original flags plus the modified flag bits. Every change
 * to either goes through UpdateFlags, which raises the static FlagsChanging event before storing,
 * then reports to the mail application, raises the static FlagsChanged event, and raises property
 * changes for the flags that flipped. Client flags are also reported when they change. Folder
 * flags, attributes and name are looked up through the mail application on each read rather than
 * stored.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Mail.Wpf.Utils;
using SearchKeywordsUtils = OfficeSuite.Mail.Core.SearchKeywordsUtils;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageSummaryViewModel : ListViewDataItem<IMailMessageSummaryLight>, IMailMessageSummaryLight
    {
        private readonly IMailApplication mailApplication;

        private readonly ILogger logger;

        public Account Account { get; private set; }

        /// <summary>
        /// Resolves the account, its folder list and the folder on every read; a missing link
        /// anywhere in that chain gives the default value instead of an exception.
        /// </summary>
        public Organizer.Common.Enums.FolderFlags FolderFlags
        {
            get { return mailApplication.GetAccount<IMailAccount>(Account)?.Folders?.GetFolder(FolderId)?.FolderFlags ?? default; }
        }

        /// <summary>
        /// Uses the same lookup as FolderFlags and returns the folder's attributes.
        /// </summary>
        public MailFolderAttributes FolderAttributes
        {
            get { return mailApplication.GetAccount<IMailAccount>(Account)?.Folders?.GetFolder(FolderId)?.FolderAttributes ?? default; }
        }

        public ulong FolderId { get; set; }

        public Organizer.Common.Enums.MailImportance Importance { get; set; }

        public ulong Size { get; set; }

        private ClientFlags clientFlags;

        /// <summary>
        /// Only a real change is stored and reported, together with the current original flags and
        /// modified bits.
        /// </summary>
        public ClientFlags ClientFlags
        {
            get
            {
                return clientFlags;
            }

            set
            {
                if (clientFlags != value)
                {
                    clientFlags = value;
                    mailApplication.RaiseMessageFlagChanged(Account, Id, this.OriginalFlags, this.ModifiedFlagsBits, this.clientFlags);
                }
            }
        }

        private string senderCache = string.Empty;
        private string toCache = string.Empty;
        private string subject = string.Empty;
        private string initials = string.Empty;

        private readonly IProfileUtils profileUtils;

        private readonly FolderOptions folderOptions;
        /// <summary>
        /// First address of Title, fixed at construction; ProfileColor and Initials are both
        /// derived from it.
        /// </summary>
        private readonly string firstMailAddress;
        private readonly OfficeSuite.Organizer.Wpf.ViewModels.ISupportHighlights highlights;

        /// <summary>
        /// Cached highlight results; null means they are rebuilt on the next read.
        /// </summary>
        private HighlightMatches matchesSubject;
        private HighlightMatches matchesTitle;

        /// <summary>
        /// Raw flag state; UpdateFlags writes both fields together.
        /// </summary>
        private MailMessageFlags originalFlags;
        private int modifiedFlagsBits;

        private string title;
        private bool hasAttachments;
        private string threadUid;

        public MailMessageSummaryViewModel(
            IMailApplication mailApplication,
            ILogger logger,
            IProfileUtils profileUtils,
            IMailMessageSummaryLight mailMessageSummary,
            FolderOptions folderOptions,
            OfficeSuite.Organizer.Wpf.ViewModels.ISupportHighlights highlights)
            : base(mailMessageSummary)
        {
            this.Account = mailMessageSummary.Account;
            this.mailApplication = mailApplication;
            this.logger = logger;
            this.profileUtils = profileUtils;
            this.folderOptions = folderOptions;
            // Item is the summary passed to base. Its client flags are stored here without any
            // report, and assigned again at the end of the constructor.
            this.clientFlags = this.Item.ClientFlags;

            Id = mailMessageSummary.Id;
            originalFlags = mailMessageSummary.OriginalFlags;
            modifiedFlagsBits = mailMessageSummary.ModifiedFlagsBits;

            Subject = mailMessageSummary?.Subject;
            // Items in a folder viewed with ShowSenders show the sender. All others show the
            // recipients.
            Title = folderOptions.HasFlag(FolderOptions.ShowSenders) ? mailMessageSummary.SenderCache : mailMessageSummary.ToCache;

            FolderId = mailMessageSummary.FolderId;
            // Date holds the local delivery time; LocalDeliveryDate is an alias of it and DateText
            // formats it.
            Date = mailMessageSummary.LocalDeliveryDate;
            UtcDeliveryDate = mailMessageSummary.UtcDeliveryDate;

            AttachmentsCount = mailMessageSummary.AttachmentsCount;
            // A count of zero gives false and any positive count gives true.
            HasAttachments = mailMessageSummary.AttachmentsCount > 0;
            ThreadUid = mailMessageSummary.ThreadUid;

            if (Title != null)
            {
                // Splitting drops empty entries. If Title holds several addresses, the first one
                // is used; if nothing is left, the whole Title is used as the address.
                var mailAdresses = Title?.Split(new string[] { StringConstants.MailboxAddressSeparator }, StringSplitOptions.RemoveEmptyEntries);
                firstMailAddress = mailAdresses?.Length > 0 ? mailAdresses[0] : Title;
                ProfileColor = profileUtils.GetProfileColorBrush(firstMailAddress);
            }

            this.highlights = highlights;

            this.SenderCache = mailMessageSummary.SenderCache;
            this.ToCache = mailMessageSummary.ToCache;
            this.Importance = mailMessageSummary.Importance;
            this.Size = mailMessageSummary.Size;
            this.clientFlags = mailMessageSummary.ClientFlags;
        }

        public HighlightMatches MatchesSubject
        {
            get
            {
                if (matchesSubject == null)
                {
                    // The matches are built lazily and cached. Changing Subject clears the cache
                    // and raises MatchesSubject.
                    matchesSubject = new HighlightMatches
                    {
                        Collection = SearchKeywordsUtils.GetMatches(Subject, highlights?.GetHighlights("subject")),
                        HighlightedText = Subject
                    };
                }

                return matchesSubject;
            }
        }

        /// <summary>
        /// The highlight key follows the choice made for Title: from when the folder shows senders,
        /// to otherwise.
        /// </summary>
        public HighlightMatches MatchesTitle
        {
            get
            {
                if (matchesTitle == null)
                {
                    matchesTitle = new HighlightMatches
                    {
                        Collection = SearchKeywordsUtils.GetMatches(Title, folderOptions.HasFlag(FolderOptions.ShowSenders) ? highlights?.GetHighlights("from") : highlights?.GetHighlights("to")),
                        HighlightedText = Title
                    };
                }

                return matchesTitle;
            }
        }

        public DateTime Date { get; set; }

        public DateTime LocalDeliveryDate
        {
            get
            {
                return this.Date;
            }

            set
            {
                this.Date = value;
            }
        }

        public DateTime UtcDeliveryDate { get; set; }

        public string SenderCache
        {
            get
            {
                return this.senderCache;
            }

            set
            {
                this.senderCache = value ?? string.Empty;
            }
        }

        public string ToCache
        {
            get
            {
                return this.toCache;
            }

            set
            {
                this.toCache = value ?? string.Empty;
            }
        }

        public int AttachmentsCount { get; set; }

        /// <summary>
        /// Returns an empty string when the account or the folder cannot be found. The folder
        /// lookup runs as a thread-pool task, and FolderId is copied into a local first so the task
        /// uses the value from the time of the call.
        /// </summary>
        public async Task<string> GetFolderNameAsync()
        {
            var folderName = string.Empty;

            var account = mailApplication.GetAccount<IMailAccount>(Account);
            var folderId = FolderId;

            if (account != null)
            {
                var folder = await Task.Run(() => account.Folders.GetFolder(folderId));
                if (folder != null)
                {
                    folderName = folder.Name;
                }
            }

            return folderName;
        }

        /// <summary>
        /// Computed from the local clock on each read. A date of today shows the short time,
        /// yesterday shows the localized word, and anything else, including future dates, shows the
        /// short date.
        /// </summary>
        public string DateText
        {
            get
            {
                if (this.Date.Date == DateTime.Now.Date)
                {
                    return this.Date.ToShortTimeString();
                }
                else if (this.Date.Date == DateTime.Now.Date.AddDays(-1))
                {
                    return OfficeStrings.OSM_Yesterday;
                }
                else
                {
                    return this.Date.ToShortDateString();
                }
            }
        }

        public MailMessageFlags OriginalFlags
        {
            get
            {
                return this.originalFlags;
            }

            // An equal value does nothing; a different value goes through UpdateFlags with the
            // current modified bits.
            set
            {
                if (this.originalFlags != value)
                {
                    UpdateFlags(value, this.ModifiedFlagsBits);
                }
            }
        }

        public bool IsDraft
        {
            get
            {
                return this.CombinedFlags.HasFlag(MailMessageFlags.Draft);
            }
        }

        public int ModifiedFlagsBits
        {
            get
            {
                return this.modifiedFlagsBits;
            }

            // An equal value does nothing; a different value goes through UpdateFlags with the
            // current original flags.
            set
            {
                if (this.modifiedFlagsBits != value)
                {
                    UpdateFlags(this.OriginalFlags, value);
                }
            }
        }

        public MailMessageFlags CombinedFlags
        {
            get
            {
                return MailItemFlagsHelper.CalculateCombinedFlags(this);
            }
        }

        /// <summary>
        /// The old combined flags are read before the fields change, so the XOR in args holds
        /// exactly the bits that flip, and FlagsChanging handlers see the item still in its old
        /// state. Only after the fields are stored do the application report, FlagsChanged and the
        /// per-flag property changes follow. args stays null when nothing changed, and it is read
        /// only inside the second changed branch.
        /// </summary>
        public void UpdateFlags(MailMessageFlags newOriginalFlags, int newModifiedFlagsBits)
        {
            MailMessageSummaryViewModelFlagsChangedEventArgs args = null;

            MailMessageFlags newCombinedFlags = MailItemFlagsHelper.CalculateCombinedFlags(newOriginalFlags, newModifiedFlagsBits);

            var combinedFlagsChanged = newCombinedFlags != this.CombinedFlags;
            if (combinedFlagsChanged)
            {
                // Example: old combined Seen, new combined Seen and Flagged: the XOR is Flagged,
                // so only Flagged is raised below.
                args = new MailMessageSummaryViewModelFlagsChangedEventArgs()
                {
                    FlagsChanged = newCombinedFlags ^ this.CombinedFlags
                };

                MailMessageSummaryViewModel.FlagsChanging?.Invoke(this, args);
            }

            this.originalFlags = newOriginalFlags;
            this.modifiedFlagsBits = newModifiedFlagsBits;

            if (combinedFlagsChanged)
            {
                mailApplication.RaiseMessageFlagChanged(Account, Id, newOriginalFlags, newModifiedFlagsBits, this.ClientFlags);

                MailMessageSummaryViewModel.FlagsChanged?.Invoke(this, args);

                if (args.FlagsChanged.HasFlag(MailMessageFlags.Seen))
                {
                    this.RaisePropertyChanged(nameof(this.Unread));
                }

                if (args.FlagsChanged.HasFlag(MailMessageFlags.Flagged))
                {
                    this.RaisePropertyChanged(nameof(this.Flagged));
                }

                if (args.FlagsChanged.HasFlag(MailMessageFlags.Answered))
                {
                    this.RaisePropertyChanged(nameof(this.Answered));
                }

                if (args.FlagsChanged.HasFlag(MailMessageFlags.Forwarded))
                {
                    this.RaisePropertyChanged(nameof(this.Forwarded));
                }
            }
        }

        public string Subject
        {
            get
            {
                return this.subject;
            }

            // Null is stored as empty. A real change clears the cached subject matches and raises
            // both Subject and MatchesSubject.
            set
            {
                var newValue = value ?? string.Empty;
                if (this.subject != newValue)
                {
                    this.subject = newValue;
                    this.matchesSubject = null;
                    this.RaisePropertyChanged(nameof(this.Subject));
                    this.RaisePropertyChanged(nameof(this.MatchesSubject));
                }
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            // Unlike Subject, null is stored as it is. A real change clears the cached title
            // matches and raises both Title and MatchesTitle.
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.matchesTitle = null;
                    this.RaisePropertyChanged(nameof(this.Title));
                    this.RaisePropertyChanged(nameof(this.MatchesTitle));
                }
            }
        }

        public bool HasAttachments
        {
            get
            {
                return this.hasAttachments;
            }

            set
            {
                if (this.hasAttachments != value)
                {
                    this.hasAttachments = value;
                    this.RaisePropertyChanged(nameof(this.HasAttachments));
                }
            }
        }

        public bool HasCalendar
        {
            get => ClientFlags.HasFlag(ClientFlags.ContainsCalendar);
        }

        public string ThreadUid
        {
            get
            {
                return this.threadUid;
            }

            set
            {
                this.SetProperty(ref this.threadUid, value);
            }
        }

        /// <summary>
        /// The numeric Id, boxed as object.
        /// </summary>
        public object Identity
        {
            get { return this.Id; }
        }

        public ulong Id { get; set; }

        /// <summary>
        /// Unread is the absence of Seen.
        /// </summary>
        public bool Unread
        {
            get
            {
                return !this.CombinedFlags.HasFlag(MailMessageFlags.Seen);
            }

            // Setting true clears Seen and setting false sets it; Unread is then raised whatever
            // the previous value was.
            set
            {
                if (value == true)
                {
                    MailItemFlagsHelper.ClearFlags(this, MailMessageFlags.Seen);
                }
                else
                {
                    MailItemFlagsHelper.SetFlags(this, MailMessageFlags.Seen);
                }

                this.RaisePropertyChanged(nameof(this.Unread));
            }
        }

        /// <summary>
        /// Flagged, Answered and Forwarded share one pattern: true sets the bit through
        /// MailItemFlagsHelper, false clears it, and then the property change is raised.
        /// </summary>
        public bool Flagged
        {
            get
            {
                return this.CombinedFlags.HasFlag(MailMessageFlags.Flagged);
            }

            set
            {
                if (value)
                {
                    MailItemFlagsHelper.SetFlags(this, MailMessageFlags.Flagged);
                }
                else
                {
                    MailItemFlagsHelper.ClearFlags(this, MailMessageFlags.Flagged);
                }

                this.RaisePropertyChanged(nameof(this.Flagged));
            }
        }

        public bool Answered
        {
            get
            {
                return this.CombinedFlags.HasFlag(MailMessageFlags.Answered);
            }

            set
            {
                if (value)
                {
                    MailItemFlagsHelper.SetFlags(this, MailMessageFlags.Answered);
                }
                else
                {
                    MailItemFlagsHelper.ClearFlags(this, MailMessageFlags.Answered);
                }

                this.RaisePropertyChanged(nameof(this.Answered));
            }
        }

        public bool Forwarded
        {
            get
            {
                return this.CombinedFlags.HasFlag(MailMessageFlags.Forwarded);
            }

            set
            {
                if (value)
                {
                    MailItemFlagsHelper.SetFlags(this, MailMessageFlags.Forwarded);
                }
                else
                {
                    MailItemFlagsHelper.ClearFlags(this, MailMessageFlags.Forwarded);
                }

                this.RaisePropertyChanged(nameof(this.Forwarded));
            }
        }

        /// <summary>
        /// Formatted from Size on each read.
        /// </summary>
        public string SizeText
        {
            get { return FileSizeUtils.GetHumanReadableFileSize(this.Size); }
        }

        /// <summary>
        /// Initials are built once from the first address and then kept; a later Title change does
        /// not rebuild them because the cached value is no longer empty. With a null or empty Title
        /// the result stays empty.
        /// </summary>
        public string Initials
        {
            get
            {
                if (string.IsNullOrEmpty(this.initials) && !string.IsNullOrEmpty(this.Title))
                {
                    this.initials = this.profileUtils.ExtractInitialsFromName(this.firstMailAddress);
                }

                return this.initials;
            }
        }

        /// <summary>
        /// Set only in the constructor, and only when Title was not null.
        /// </summary>
        public SolidColorBrush ProfileColor { get; private set; }

        /// <summary>
        /// These static events are shared by every instance; the sender argument identifies which
        /// summary changed.
        /// </summary>
        public static event EventHandler<MailMessageSummaryViewModelFlagsChangedEventArgs> FlagsChanged;
        public static event EventHandler<MailMessageSummaryViewModelFlagsChangedEventArgs> FlagsChanging;
    }
}
