/*
 * Holds one stored translation of a message: the summary it belongs to, its language, whether it
 * is active, and the translated subject and content bytes. It follows the same DataItem pattern as
 * the other entities, with getters that check partial reads and setters that record modification
 * bits. Here the getters and setters use literal bits 0x2 to 0x20, while IsPropertyLoaded takes
 * the MailMessageContentTranslationColumn value.
 */
using OfficeSuite.Organizer.Data;
namespace OfficeSuite.Mail.Storage.Entities;

public class MailMessageContentTranslation2 : DataItem
{
    private ulong summaryId;
    private string language;
    private bool isActive;
    private string subject;
    private byte[] content;

    /// <summary>
    /// Sets the fields directly, so a translation built here carries no modification bits.
    /// </summary>
    internal MailMessageContentTranslation2(ulong summaryId,
        string language,
        bool isActive,
        string subject,
        byte[] content)
    {
        this.summaryId = summaryId;
        this.language = language;
        this.isActive = isActive;
        this.subject = subject;
        this.content = content;
    }

    public MailMessageContentTranslation2()
    {
    }

    public ulong SummaryId
    {
        get
        {
            // Keep this bit the same as the one the setter writes to modificationBits.
            VerifyPartialRead(0x2ul);
            return summaryId;
        }
        set
        {
            OnBeforeSetterInvoked();
            var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageContentTranslationColumn.SummaryId);
            // A changed value, or any write to a column not yet loaded, marks 0x2 and keeps the
            // new value; an equal value on a loaded column is ignored.
            if (value != summaryId || !isPropertyLoaded)
            {
                modificationBits |= 0x2ul;
                summaryId = value;
    
                if (!isPropertyLoaded)
                    ClearPartialReadFlag(0x2ul);
            }
        }
    }

    public string Language
    {
        get
        {
            VerifyPartialRead(0x4ul);
            return language;
        }
        set
        {
            OnBeforeSetterInvoked();
            var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageContentTranslationColumn.Language);
            // String != is ordinal, so a difference in letter case in the language counts as a
            // change.
            if (value != language || !isPropertyLoaded)
            {
                modificationBits |= 0x4ul;
                language = value;
    
                if (!isPropertyLoaded)
                    ClearPartialReadFlag(0x4ul);
            }
        }
    }

    public bool IsActive
    {
        get
        {
            VerifyPartialRead(0x8ul);
            return isActive;
        }
        set
        {
            OnBeforeSetterInvoked();
            var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageContentTranslationColumn.IsActive);
            if (value != isActive || !isPropertyLoaded)
            {
                modificationBits |= 0x8ul;
                isActive = value;
    
                if (!isPropertyLoaded)
                    ClearPartialReadFlag(0x8ul);
            }
        }
    }

    public string Subject
    {
        get
        {
            VerifyPartialRead(0x10ul);
            return subject;
        }
        set
        {
            OnBeforeSetterInvoked();
            var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageContentTranslationColumn.Subject);
            if (value != subject || !isPropertyLoaded)
            {
                modificationBits |= 0x10ul;
                subject = value;
    
                if (!isPropertyLoaded)
                    ClearPartialReadFlag(0x10ul);
            }
        }
    }

    public byte[] Content
    {
        get
        {
            VerifyPartialRead(0x20ul);
            return content;
        }
        set
        {
            OnBeforeSetterInvoked();
            var isPropertyLoaded = IsPropertyLoaded((ulong)MailMessageContentTranslationColumn.Content);
            // Arrays compare by reference. A new array with identical bytes marks Content
            // modified, while editing the current array in place and assigning it back does not.
            if (value != content || !isPropertyLoaded)
            {
                modificationBits |= 0x20ul;
                content = value;
    
                if (!isPropertyLoaded)
                    ClearPartialReadFlag(0x20ul);
            }
        }
    }
}
