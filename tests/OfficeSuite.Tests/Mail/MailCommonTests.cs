using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MailKit;
using MailKit.Security;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Enums;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    public class MailCommonTests
    {
        [Fact]
        public void ImapFlags_TheSettableOnesGoAsFlagsTheOthersAsKeywordsAndComeBack()
        {
            var (flags, keywords) = FlagsHelper.ConvertToMailKitFlags(MailMessageFlags.Seen | MailMessageFlags.Answered | MailMessageFlags.Forwarded);

            Assert.Equal(MessageFlags.Seen | MessageFlags.Answered, flags);
            Assert.Equal(new[] { "$Forwarded" }, keywords);
            Assert.Equal(MailMessageFlags.Seen | MailMessageFlags.Answered | MailMessageFlags.Forwarded,
                ((MessageFlags?)flags).ConvertToOsmFlags(new HashSet<string>(keywords) { "$Unknown" }));
        }

        [Fact]
        public void HostData_ReadsTheServersAndFillsTheMissingValues()
        {
            var host = new EmailHostDataXml(XElement.Parse(
                "<host><type>imap</type><incoming><server>imap.example.com</server><port>993</port><security>ssl</security></incoming>" +
                "<outgoing><server>smtp.example.com</server><port>587</port><requiresDomain>false</requiresDomain></outgoing>" +
                "<excludeFolders><folder>Spam</folder></excludeFolders></host>"), "example.com");

            Assert.Equal(("example.com", "imap", "imap.example.com", "993"), (host.HostName, host.Type, host.Incoming.Server, host.Incoming.Port));
            Assert.True(host.Incoming.RequiresDomain);
            Assert.False(host.Outgoing.RequiresDomain);
            Assert.Equal(new[] { "Spam" }, host.ExcludeFolders);
            Assert.True(host.SaveSent);
            Assert.False(host.SupportsOAuth);
            Assert.Equal(MailHostsDataPriority.Default, host.Priority);
        }

        [Fact]
        public void HostData_PriorityIsReadByItsExactName()
        {
            Assert.Equal(MailHostsDataPriority.OverridesAutoConfiguration,
                new EmailHostDataXml(XElement.Parse("<host><priority>OverridesAutoConfiguration</priority></host>"), "h").Priority);
            Assert.Throws<ArgumentException>(() => new EmailHostDataXml(XElement.Parse("<host><priority>high</priority></host>"), "h"));
        }

        [Fact]
        public void SecureSocketOptions_MapToMailKitsAndAnythingElseIsAuto()
        {
            Assert.Equal(SecureSocketOptions.None, MailSecureSocketOptions.None.ToSecureSocketOptions());
            Assert.Equal(SecureSocketOptions.SslOnConnect, MailSecureSocketOptions.SslTlsOnConnect.ToSecureSocketOptions());
            Assert.Equal(SecureSocketOptions.StartTls, MailSecureSocketOptions.StartTls.ToSecureSocketOptions());
            Assert.Equal(SecureSocketOptions.Auto, ((MailSecureSocketOptions)99).ToSecureSocketOptions());
        }

        [Fact]
        public void InsertNewLines_TurnsEscapedAndMarkedBreaksIntoOneLineBreakEach()
        {
            string nl = Environment.NewLine;

            Assert.Equal($"a{nl}b{nl}c{nl}d", @"a\r\nb&#10;&#13;c<br />d".InsertNewLines());
            Assert.Equal(string.Empty, ((string)null).InsertNewLines());
        }
    }
}
