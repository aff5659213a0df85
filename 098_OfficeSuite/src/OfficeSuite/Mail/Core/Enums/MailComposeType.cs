/*
 * Lists the ways a message composition can start. None is the zero default, so an unset field of
 * this type reads as None.
 */
using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.Mail.Core.Enums
{
    public enum MailComposeType
    {
        None,
        New,
        Reply,
        ReplyAll,
        Forward,
        Edit,
        ComposeNewMessageFromExisting
    }
}
