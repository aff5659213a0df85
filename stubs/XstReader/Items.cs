// Plain stand-in for XstReader's items (see XstFile.cs): the members that the archive import reads.
using System;
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace XstReader
{
    public class MapiItem
    {
        public NID Nid { get; set; }

        public string MessageClass { get; set; }
    }

    public class PstItem : MapiItem
    {
        protected PstItem(MapiItem item, XstFile file)
        {
            Nid = item.Nid;
            MessageClass = item.MessageClass;
            File = file;
        }

        protected XstFile File { get; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string[] Categories { get; set; }

        public Sensitivity Sensitivity { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime LastModificationTime { get; set; }

        public List<Recipient> Recipients { get; } = new List<Recipient>();

        public List<Attachment> Attachments { get; } = new List<Attachment>();

        public void ReadItemDetails()
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }
    }

    public class PstMessage : PstItem
    {
        public static readonly PropertyGetters<PstMessage> Mappers = new PropertyGetters<PstMessage>();
        public static readonly PropertyGetters<PstMessage> MessageIdMappers = new PropertyGetters<PstMessage>();

        public PstMessage(MapiItem item, XstFile file, bool isAttached, bool readHeaders)
            : base(item, file)
        {
        }

        public MessageFlags Flags { get; set; }

        public FlagStatus FlagStatus { get; set; }

        public LastVerbExecuted LastVerbExecuted { get; set; }

        public MessageImportance Importance { get; set; }

        public string TransportMessageHeaders { get; set; }

        public string InternetMessageId { get; set; }

        public string InReplyTo { get; set; }

        public string InternetReferences { get; set; }

        public string InternetAccountName { get; set; }

        public string InternetAccountStamp { get; set; }

        public uint InternetCodePage { get; set; }

        public DateTime ClientSubmitTime { get; set; }

        public DateTime MessageDeliveryTime { get; set; }

        public string SenderName { get; set; }

        public string SenderAddress { get; set; }

        public string SenderAddressType { get; set; }

        public string SenderSmtpAddress { get; set; }

        public string FromName { get; set; }

        public string FromAddress { get; set; }

        public string FromAddressType { get; set; }

        public string FromSmtpAddress { get; set; }

        public byte[] BodyHtml { get; set; }

        public byte[] BodyRtf { get; set; }
    }

    public class PstContact : PstItem
    {
        public static readonly PropertyGetters<PstContact> Mappers = new PropertyGetters<PstContact>();

        public PstContact(MapiItem item, XstFile file)
            : base(item, file)
        {
        }

        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
        public string Nickname { get; set; }
        public string Title { get; set; }
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public Gender Gender { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime WeddingAnniversary { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string InstantMessengerAddress { get; set; }
        public string PersonalHomePage { get; set; }
        public string BusinessHomePage { get; set; }
        public string CellularPhone { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessPhone2 { get; set; }
        public string HomePhone { get; set; }
        public string HomePhone2 { get; set; }
        public string AssistentPhone { get; set; }
        public string BusinessFax { get; set; }
        public string CallbackPhone { get; set; }
        public string CarPhone { get; set; }
        public string CompanyMainPhone { get; set; }
        public string HomeFax { get; set; }
        public string Isdn { get; set; }
        public string PrimaryFax { get; set; }
        public string OtherPhone { get; set; }
        public string Pager { get; set; }
        public string PrimaryPhone { get; set; }
        public string RadioPhone { get; set; }
        public string Telex { get; set; }
        public string TtyTddPhone { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string OtherAddress { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressCountry { get; set; }
        public string OtherAddressPostalCode { get; set; }
    }

    public class Recipient
    {
        public RecipientType RecipientType { get; set; }

        public DisplayType DisplayType { get; set; }

        public RecipientTrackStatus TrackStatus { get; set; }

        public string DisplayName { get; set; }

        public string AddressType { get; set; }

        public string EmailAddress { get; set; }

        public string SmtpAddress { get; set; }
    }

    public class Attachment
    {
        public string FileName { get; set; }

        public string LongFileName { get; set; }

        public string MimeTag { get; set; }

        public string ContentId { get; set; }

        public bool Hide { get; set; }

        public bool IsFile { get; set; }

        public bool IsEmail { get; set; }

        public AttachMethods AttachMethod { get; set; }

        public AttachmentFlags Flags { get; set; }

        public DateTime? ExceptionReplaceDateTime { get; set; }

        public bool TryReadAttachmentData(PstItem owner, Stream stream)
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }

        public bool TryOpenAttachedMessage(PstItem owner, out PstMessage message)
        {
            throw new NotSupportedException(XstFile.NotAvailable);
        }
    }
}
