/*
 * Abstract base for one row of the mail list, holding account, folder, delivery date, subject,
 * title, size, importance and client flags with change notification. Derived classes supply the
 * child messages and the read, answered, forwarded and draft state. Two values are computed from
 * stored ones: LocalDeliveryDate from UtcDeliveryDate and HasCalendar from ClientFlags. Their
 * notifications are raised only when the value they depend on actually changes. BelongToQueryList
 * starts as true, and only derived types can change it, through the protected setter or the static
 * helper.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.ViewModels;

public abstract class MailListItemViewModel : BindableBase,
    IHasAccount, IHasUid, IHasFolderId, 
    IHasUtcDeliveryDate, IHasLocalDeliveryDate, IHasSubject, ISupportAttachments, IHasSenderCache, IHasToCache, IHasSize, IHasImportance, IHasClientFlags
{
    protected readonly ILogger logger;
    private int messageCount = 0;
    private MailImportance importance;
    private ulong size;
    private DateTime utcDeliveryDate;
    private string title;
    private bool hasAttachments;
    private bool flagged;
    private ulong folderId;
    private ClientFlags clientFlags;

    public abstract IEnumerable<MailListItemViewModel> MailMessages { get; }
    public abstract bool Unread { get; set; }
    public abstract bool Answered { get; set; }
    public abstract bool Forwarded { get; set; }

    public abstract bool IsDraft { get; protected set; }

    /// <summary>
    /// These start as empty strings and their setters turn null into empty, but the constructor
    /// stores its arguments as given, so a null passed in stays null.
    /// </summary>
    private string senderCache = string.Empty;
    private string toCache = string.Empty;
    private string subject = string.Empty;
    private bool belongToQueryList = true;

    public MailListItemViewModel(TitleDisplayMode titleDisplayMode, ListItemId id, string subject, string title, string senderCache, string toCache, ulong folderId, DateTime utcDeliveryDate, bool hasAttachments, ulong size, MailImportance mailImportance, ClientFlags clientFlags, ILogger logger)
    {
        TitleDisplayMode = titleDisplayMode;
        AccountItem = id;
        this.logger = logger;
        this.folderId = folderId;
        this.subject = subject;
        this.title = title;
        this.senderCache = senderCache;
        this.toCache = toCache;
        this.utcDeliveryDate = utcDeliveryDate;
        this.hasAttachments = hasAttachments;
        importance = mailImportance;
        this.size = size;
        this.clientFlags = clientFlags;
    }

    /// <summary>
    /// This is the numeric id from AccountItem, converted to ulong.
    /// </summary>
    public ulong Id { get { return (ulong)AccountItem.Id; } }
    public int MessageCount { get { return messageCount; } set { SetProperty(ref messageCount, value); } }
    public TitleDisplayMode TitleDisplayMode { get; }

    public ListItemId AccountItem { get; }

    public MailImportance Importance
    {
        get { return importance; }
        set { SetProperty(ref importance, value); }
    }

    public virtual ulong Size
    {
        get { return size; }
        set { SetProperty(ref size, value); }
    }

    /// <summary>
    /// This is computed on each read. With DateTimeKind.Unspecified, ToLocalTime treats the stored
    /// value as UTC, and a value that is already Local comes back unchanged.
    /// </summary>
    public DateTime LocalDeliveryDate { get { return UtcDeliveryDate.ToLocalTime(); } }

    public virtual DateTime UtcDeliveryDate
    {
        get { return utcDeliveryDate; }
        set
        {
            // SetProperty returns true only when the value really changed, so LocalDeliveryDate is
            // announced only then.
            if (SetProperty(ref utcDeliveryDate, value))
            {
                RaisePropertyChanged(nameof(LocalDeliveryDate));
            }
        }
    }

    public Account Account => AccountItem.Account;

    public bool HasCalendar => ClientFlags.HasFlag(ClientFlags.ContainsCalendar);

    /// <summary>
    /// Only replaces null with an empty string and raises no change notification. The same holds
    /// for ToCache.
    /// </summary>
    public string SenderCache
    {
        get { return senderCache; }
        set { senderCache = value is not null ? value : string.Empty; }
    }

    public string ToCache
    {
        get { return toCache; }
        set { toCache = value is not null ? value : string.Empty; }
    }

    public string Subject
    {
        get { return subject; }
        set
        {
            // Null becomes an empty string before the comparison, so setting null over an empty
            // subject raises nothing.
            var subjectValue = value is not null ? value : string.Empty;
            if (subject != subjectValue)
            {
                subject = subjectValue;
                RaisePropertyChanged(nameof(Subject));
            }
        }
    }

    public string Title
    {
        get { return title; }
        set
        {
            if (title != value)
            {
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }
    }

    public bool HasAttachments
    {
        get { return hasAttachments; }
        set
        {
            if (hasAttachments != value)
            {
                hasAttachments = value;
                RaisePropertyChanged(nameof(HasAttachments));
            }
        }
    }

    public virtual bool Flagged
    {
        get { return flagged; }
        set { SetProperty(ref flagged, value); }
    }

    public ulong FolderId
    {
        get { return folderId; }
        set
        {
            if (folderId != value)
            {
                folderId = value;
                RaisePropertyChanged(nameof(FolderId));
            }
        }
    }

    public ClientFlags ClientFlags
    {
        get { return clientFlags; }
        set
        {
            // The old value is kept so the setter can compare the calendar bit before and after.
            // Adding another flag while ContainsCalendar stays set changes ClientFlags but does
            // not raise HasCalendar.
            var oldValue = clientFlags;
            if (SetProperty(ref clientFlags, value))
            {
                if (value.HasFlag(ClientFlags.ContainsCalendar) != oldValue.HasFlag(ClientFlags.ContainsCalendar))
                {
                    RaisePropertyChanged(nameof(HasCalendar));
                }
            }
        }
    }

    public bool BelongToQueryList
    {
        get { return belongToQueryList; }
        protected set
        {
            SetProperty(ref belongToQueryList, value);
        }
    }

    /// <summary>
    /// C# allows a derived class to reach the protected setter only through instances of its own
    /// type. This static helper in the base class lets it set the flag on any list item.
    /// </summary>
    protected static void SetBelongToQueryList(MailListItemViewModel instance, bool value)
    {
        instance.BelongToQueryList = value;
    }
}
