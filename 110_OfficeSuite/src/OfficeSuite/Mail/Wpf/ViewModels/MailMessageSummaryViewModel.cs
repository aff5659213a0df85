/*
 * Wraps one stored message summary for the message list. It copies the summary's fields at
 * construction and shows either the sender or the recipients as Title. Initials and a profile
 * color come from the first address in that title, and search-highlight matches are exposed for
 * subject and title. Read and flag state is kept as original flags plus modified bits, combined by
 * MailMessageSummaryFlagsHelper. UpdateFlags raises the static FlagsChanging and FlagsChanged
 * events around each combined change, and highlight matches and initials are computed on first
 * read and then cached.
 */
using System;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Models;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Utils;

namespace OfficeSuite.Mail.Wpf.ViewModels
{

    public class MailMessageSummaryViewModel : ViewModelBase, IMailMessageSummaryLight
    {
        private readonly TitleViewOption titleViewOption;
        private readonly ILogger logger;
        private readonly IProfileUtils profileUtils;
        /// <summary>
        /// Fixed at construction; initials and profile color come from it, so a later change to
        /// Title does not update them.
        /// </summary>
        private readonly string firstMailAddress;
        private readonly ILocalization localization;

        private HighlightMatches matchesSubject;
        private HighlightMatches matchesTitle;
        private MailMessageFlags originalFlags;
        /// <summary>
        /// Bits combined with originalFlags by MailMessageSummaryFlagsHelper to give CombinedFlags.
        /// </summary>
        private int modifiedFlagsBits;
        private string subject;
        private string title;
        private bool hasAttachments;
        /// <summary>
        /// An empty value means not yet computed; Initials fills it on read.
        /// </summary>
        private string initials = string.Empty;

        public IMailAccount MailAccount { get; private set; }

        public FolderFlags FolderFlags { get; private set; }

        public MailFolderAttributes FolderAttributes { get; private set; }

        public MailMessageSummaryViewModel(IMailAccount account,
            ILogger logger,
            IProfileUtils profileUtils,
            IMailMessageSummaryLight mailMessageSummary,
            TitleViewOption titleViewOption,
            FolderFlags? folderFlags,
            MailFolderAttributes? folderAttributes,
            ILocalization localization,
            SearchOptions searchOptions)
        {
            this.MailAccount = account;
            this.logger = logger;
            this.titleViewOption = titleViewOption;
            this.profileUtils = profileUtils;
            this.Id = mailMessageSummary.Id;
            this.originalFlags = mailMessageSummary.OriginalFlags;
            this.modifiedFlagsBits = mailMessageSummary.ModifiedFlagsBits;
            this.Subject = mailMessageSummary is null ? null : mailMessageSummary.Subject;
            // TitleViewOption.Sender shows the sender cache; every other option shows the
            // recipient cache.
            this.Title = titleViewOption == TitleViewOption.Sender ? mailMessageSummary.SenderCache : mailMessageSummary.ToCache;
            this.FolderId = mailMessageSummary.FolderId;
            this.OldFolderId = mailMessageSummary.OldFolderId;
            this.Date = mailMessageSummary.LocalDeliveryDate;
            this.UtcDeliveryDate = mailMessageSummary.UtcDeliveryDate;
            this.AttachmentsCountCache = mailMessageSummary.AttachmentsCountCache;
            this.HasAttachments = mailMessageSummary.AttachmentsCountCache > 0;

            if (this.Title != null)
            {
                // Splits on the mailbox separator and drops empty entries, so for a title
                // "A<sep>B" the first address is A. If nothing is left, the whole Title is used.
                string[] splitAddress = this.Title?.Split(new[] { Common.Constants.StringConstants.MailboxAddressSeparator },
                    StringSplitOptions.RemoveEmptyEntries);

                this.firstMailAddress = splitAddress.Length > 0 ? splitAddress[0] : this.Title;
                // ProfileColor stays null when Title is null.
                this.ProfileColor = profileUtils.GetProfileColorBrush(this.firstMailAddress);
            }

            this.FolderFlags = folderFlags ?? FolderFlags.None;
            this.FolderAttributes = folderAttributes ?? MailFolderAttributes.None;
            this.localization = localization;
            // A null argument is replaced by an empty SearchOptions, so the Matches properties can
            // call GetMatches without a null check.
            this.SearchOptions = searchOptions ?? new SearchOptions();

            this.SenderCache = mailMessageSummary.SenderCache;
            this.ToCache = mailMessageSummary.ToCache;
            this.Importance = mailMessageSummary.Importance;
        }

        public SearchOptions SearchOptions { get; private set; }

        public string HighlightText => this.SearchOptions?.SearchText ?? string.Empty;

        /// <summary>
        /// Built once and cached; the Subject setter clears the cache and raises this property, so
        /// later reads return matches for the new subject.
        /// </summary>
        public HighlightMatches MatchesSubject
        {
            get
            {
                if (this.matchesSubject == null)
                {
                    this.matchesSubject = new HighlightMatches
                    {
                        Collection = this.SearchOptions.GetMatches(this.Subject, "subject"),
                        HighlightedText = this.Subject
                    };
                }

                return this.matchesSubject;
            }
        }

        public HighlightMatches MatchesTitle
        {
            get
            {
                // Cached the same way as MatchesSubject, matching Title under the "from" key; the
                // Title setter clears this cache.
                if (this.matchesTitle == null)
                {
                    this.matchesTitle = new HighlightMatches
                    {
                        Collection = this.SearchOptions.GetMatches(this.Title, "from"),
                        HighlightedText = this.Title
                    };
                }

                return this.matchesTitle;
            }
        }

        public DateTime Date { get; set; }

        /// <summary>
        /// A second name for Date; both read and write the same value.
        /// </summary>
        public DateTime LocalDeliveryDate
        {
            get => this.Date;
            set => this.Date = value;
        }

        public DateTime UtcDeliveryDate { get; set; }

        public string SenderCache { get; set; }

        public string ToCache { get; set; }

        public int AttachmentsCountCache { get; set; }

        public int OldFolderId { get; set; }

        public string DateText
        {
            get
            {
                // Today shows the time and yesterday shows the localized word. Any other day shows
                // the short date. Every comparison uses the local DateTime.Now at the time of
                // reading.
                if (this.Date.Date == DateTime.Now.Date)
                {
                    return this.Date.ToShortTimeString();
                }
                else if (this.Date.Date == DateTime.Now.Date.AddDays(-1))
                {
                    return this.localization.Localize("OSM_Yesterday");
                }
                else if (this.Date.Year == DateTime.Now.Year)
                {
                    return this.Date.ToShortDateString();
                }
                else
                {
                    return this.Date.ToShortDateString();
                }
            }
        }

        public MailMessageFlags OriginalFlags
        {
            get => this.originalFlags;
            set
            {
                // Passes the current modified bits to UpdateFlags, so the change events fire as
                // for any other flag update.
                if (this.originalFlags != value)
                {
                    this.UpdateFlags(value, this.ModifiedFlagsBits);
                }
            }
        }

        public bool IsDraft => this.CombinedFlags.HasFlag(MailMessageFlags.Draft);

        public int ModifiedFlagsBits
        {
            get => this.modifiedFlagsBits;
            set
            {
                if (this.modifiedFlagsBits != value)
                {
                    this.UpdateFlags(this.OriginalFlags, value);
                }
            }
        }

        /// <summary>
        /// Recomputed from both parts on every read; no combined value is stored.
        /// </summary>
        public MailMessageFlags CombinedFlags => MailMessageSummaryFlagsHelper.CalculateCombinedFlags(this);

        public MailImportance Importance { get; set; }

        /// <summary>
        /// Static, so one subscriber receives changes from every instance; the sender identifies
        /// the message.
        /// </summary>
        public static event EventHandler<MailMessageSummaryViewModelFlagsChangedEventArgs> FlagsChanged;

        public static event EventHandler<MailMessageSummaryViewModelFlagsChangedEventArgs> FlagsChanging;

        public void UpdateFlags(MailMessageFlags newOriginalFlags, int newModifiedFlagsBits)
        {
            MailMessageSummaryViewModelFlagsChangedEventArgs e = null;
            var newCombinedFlags = MailMessageSummaryFlagsHelper.CalculateCombinedFlags(newOriginalFlags, newModifiedFlagsBits);
            // Compares combined flags, so a change to either part that leaves the combined result
            // equal raises no events, yet the new parts are still stored.
            bool flagsDiffer = newCombinedFlags != this.CombinedFlags;
            if (flagsDiffer)
            {
                e = new MailMessageSummaryViewModelFlagsChangedEventArgs();
                // XOR yields exactly the bits that flip; for example, old Seen and new
                // Seen|Flagged give Flagged.
                e.FlagsChanged = newCombinedFlags ^ this.CombinedFlags;
                // Raised before the fields are written, so handlers still read the old
                // CombinedFlags.
                FlagsChanging?.Invoke(this, e);
            }

            this.originalFlags = newOriginalFlags;
            this.modifiedFlagsBits = newModifiedFlagsBits;

            if (flagsDiffer)
            {
                // Raised after the fields are written, so handlers see the new state; Unread or
                // Flagged is then notified only if its own bit flipped.
                FlagsChanged?.Invoke(this, e);
                if (e.FlagsChanged.HasFlag(MailMessageFlags.Seen))
                {
                    this.RaisePropertyChanged(nameof(this.Unread));
                }

                if (e.FlagsChanged.HasFlag(MailMessageFlags.Flagged))
                {
                    this.RaisePropertyChanged(nameof(this.Flagged));
                }
            }
        }

        public string Subject
        {
            get => this.subject;
            set
            {
                if (this.subject != value)
                {
                    this.subject = value;
                    this.matchesSubject = null;
                    this.RaisePropertyChanged("Subject");
                    this.RaisePropertyChanged("MatchesSubject");
                }
            }
        }

        public string Title
        {
            get => this.title;
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    // Clears the cached title matches in the same way the Subject setter does for
                    // subject matches.
                    this.matchesTitle = null;
                    this.RaisePropertyChanged("Title");
                    this.RaisePropertyChanged("MatchesTitle");
                }
            }
        }

        public bool HasAttachments
        {
            get => this.hasAttachments;
            set
            {
                if (this.hasAttachments != value)
                {
                    this.hasAttachments = value;
                    this.RaisePropertyChanged("HasAttachments");
                }
            }
        }

        public object Identity => this.Id;

        public int Id { get; set; }

        public int FolderId { get; set; }

        public bool Unread
        {
            // Unread means Seen is absent. Setting true clears Seen and setting false sets it.
            get => !this.CombinedFlags.HasFlag(MailMessageFlags.Seen);
            set
            {
                if (value)
                {
                    MailMessageSummaryFlagsHelper.ClearFlags(this, MailMessageFlags.Seen);
                }
                else
                {
                    MailMessageSummaryFlagsHelper.SetFlags(this, MailMessageFlags.Seen);
                }
                // Raised every time, even when the flag was already in the requested state.
                this.RaisePropertyChanged(nameof(this.Unread));
            }
        }

        public bool Flagged
        {
            get => this.CombinedFlags.HasFlag(MailMessageFlags.Flagged);
            set
            {
                if (value)
                {
                    MailMessageSummaryFlagsHelper.SetFlags(this, MailMessageFlags.Flagged);
                }
                else
                {
                    MailMessageSummaryFlagsHelper.ClearFlags(this, MailMessageFlags.Flagged);
                }
                // Raised every time, even when the flag was already in the requested state.
                this.RaisePropertyChanged(nameof(this.Flagged));
            }
        }

        public string Initials
        {
            get
            {
                // While the cached value is empty it is tried again on each read, for example
                // while Title is null or the extraction returned empty.
                if (string.IsNullOrEmpty(this.initials))
                {
                    if (!string.IsNullOrEmpty(this.Title))
                    {
                        // Uses the first address taken from Title, not the whole Title.
                        this.initials = this.profileUtils.ExtractInitialsFromName(this.firstMailAddress);
                    }
                }
                return this.initials;
            }
        }

        public SolidColorBrush ProfileColor { get; private set; }
    }
}
