/*
 * Represents one mail message as a list row whose read, flagged, answered, forwarded and draft
 * states all come from two stored values: the original flags and an int of modified flag bits,
 * combined through MailItemFlagsHelper. The boolean setters go through the helper, while any
 * change to either stored value goes through UpdateFlags. UpdateFlags compares the combined flags
 * before and after, reports a real change to the mail application, and raises property changes
 * only for the flags that flipped. Delivery date and size are fixed once they are passed to the
 * base constructor.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Core.Data;
using System;
using System.Collections.Generic;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailMessageListItemViewModel : MailListItemViewModel, Common.Contracts.IHasFlags, Common.Contracts.IHasCombinedFlags
    {
        /// <summary>
        /// Raw flag state, paired with modifiedFlagsBits; UpdateFlags writes both fields together.
        /// </summary>
        private MailMessageFlags originalFlags;
        private int modifiedFlagsBits;
        private readonly IMailApplication mailApplication;

        /// <summary>
        /// The base title is the sender cache when titleDisplayMode is Senders and the recipient
        /// cache in every other mode; both caches are still passed on separately.
        /// </summary>
        public MailMessageListItemViewModel(ILogger logger, IMailApplication mailApplication, TitleDisplayMode titleDisplayMode, ListItemId id, string subject, string toCache, string senderCache, DateTime utcDeliveryDate, Boolean hasAttachments, ulong size, Organizer.Common.Enums.MailImportance Importance, int modifiedFlagsBits, MailMessageFlags originalFlags, ClientFlags clientFlags, ulong folderId)
            : base(titleDisplayMode, id, subject, (titleDisplayMode == TitleDisplayMode.Senders) ? senderCache : toCache, senderCache, toCache, folderId, utcDeliveryDate, hasAttachments, size, Importance, clientFlags, logger)
        {
            this.mailApplication = mailApplication;

            // The fields are assigned before UpdateFlags runs, so the starting flags count as no
            // change and nothing is reported to the application during construction.
            this.originalFlags = originalFlags;
            this.modifiedFlagsBits = modifiedFlagsBits;
            UpdateFlags(originalFlags, modifiedFlagsBits);

            this.mailApplication = mailApplication;
        }

        /// <summary>
        /// Delivery date is only read from the base and any assignment throws, so the value given
        /// to the constructor is final.
        /// </summary>
        public override DateTime UtcDeliveryDate
        {
            get
            {
                return base.UtcDeliveryDate;
            }

            set
            {
                throw new InvalidOperationException("UtcDeliveryDate cannot be changed for message.");
            }
        }

        /// <summary>
        /// Size follows the same rule as UtcDeliveryDate: assigning it throws.
        /// </summary>
        public override ulong Size
        {
            get
            {
                return base.Size;
            }

            set
            {
                throw new InvalidOperationException("Size cannot be changed for message.");
            }
        }

        public MailMessageFlags OriginalFlags
        {
            get
            {
                return this.originalFlags;
            }

            // An equal value does nothing; a different value goes through UpdateFlags with the
            // current modified bits, which stores it and reports the change.
            set
            {
                if (this.originalFlags != value)
                {
                    UpdateFlags(value, this.ModifiedFlagsBits);
                }
            }
        }

        public override bool IsDraft
        {
            get
            {
                return CombinedFlags.HasFlag(MailMessageFlags.Draft);
            }

            protected set
            {
                throw new NotImplementedException("Set modified flags bits");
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

        /// <summary>
        /// Unread is the absence of Seen.
        /// </summary>
        public override bool Unread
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
        /// MailItemFlagsHelper, false clears it, and the property change is then raised
        /// unconditionally.
        /// </summary>
        public override bool Flagged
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

        public override bool Answered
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

        public override bool Forwarded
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

        public MailMessageFlags CombinedFlags
        {
            get
            {
                return MailItemFlagsHelper.CalculateCombinedFlags(this);
            }
        }

        public void UpdateFlags(MailMessageFlags newOriginalFlags, int newModifiedFlagsBits)
        {
            MailMessageFlags newCombinedFlags = MailItemFlagsHelper.CalculateCombinedFlags(newOriginalFlags, newModifiedFlagsBits);

            // Both values read CombinedFlags before the fields are overwritten; after the
            // assignment CombinedFlags would already reflect the new state and every change would
            // look empty. Example: old combined Seen and Flagged, new combined Seen: the XOR is
            // Flagged, so only Flagged is raised below.
            var combinedFlagsChanged = newCombinedFlags != this.CombinedFlags;
            var flagsChanged = newCombinedFlags ^ this.CombinedFlags;

            this.originalFlags = newOriginalFlags;
            this.modifiedFlagsBits = newModifiedFlagsBits;

            if (combinedFlagsChanged)
            {
                // The report carries the account and id from AccountItem, the new raw values
                // rather than the combined ones, and the current client flags.
                mailApplication.RaiseMessageFlagChanged(AccountItem.Account, (ulong)AccountItem.Id, newOriginalFlags, newModifiedFlagsBits, ClientFlags);

                if (flagsChanged.HasFlag(MailMessageFlags.Seen))
                {
                    RaisePropertyChanged(nameof(Unread));
                }

                if (flagsChanged.HasFlag(MailMessageFlags.Flagged))
                {
                    RaisePropertyChanged(nameof(Flagged));
                }

                if (flagsChanged.HasFlag(MailMessageFlags.Answered))
                {
                    RaisePropertyChanged(nameof(Answered));
                }

                if (flagsChanged.HasFlag(MailMessageFlags.Forwarded))
                {
                    RaisePropertyChanged(nameof(Forwarded));
                }
            }
        }

        /// <summary>
        /// A single message enumerates just itself, so code walking MailMessages of any list item
        /// gets this one entry.
        /// </summary>
        public override IEnumerable<MailListItemViewModel> MailMessages
        {
            get
            {
                yield return this;
            }
        }
    }
}
