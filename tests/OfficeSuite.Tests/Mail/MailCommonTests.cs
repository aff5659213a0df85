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

        /// <summary>
        /// A known host chosen in the account wizard becomes its pair of servers: the incoming kind from the account
        /// kind (and back), the outgoing one always SMTP; the security setting maps onto MailKit's.
        /// </summary>
        [Fact]
        public void KnownHost_BecomesItsIncomingServerOfTheAccountKindAndAnSmtpServer()
        {
            var pair = new MailHostData
            {
                AccountType = MailAccountType.Pop3, IncomingServerAddress = "pop.example.com", IncomingServerPort = 995,
                IncomingSecureConnection = MailSecureSocketOptions.SslTlsOnConnect, OutgoingServerAddress = "smtp.example.com",
                OutgoingServerPort = 587, OutgoingSecureConnection = MailSecureSocketOptions.StartTls, ExcludeFolders = new string[0],
            }.ToPair();

            var incoming = pair.IncomingSettings.ServerSettings;
            var outgoing = pair.OutgoingSettings.ServerSettings;
            Assert.Equal((ServerType.Pop3, "pop.example.com", 995), (incoming.ServerType, incoming.ServerAddress, incoming.ServerPort));
            Assert.Equal((ServerType.Smtp, "smtp.example.com", 587), (outgoing.ServerType, outgoing.ServerAddress, outgoing.ServerPort));
            Assert.Equal(MailAccountType.Pop3, incoming.ServerType.GetAccountType());
            Assert.Equal(MailAccountType.None, outgoing.ServerType.GetAccountType());
            Assert.Equal(SecureSocketOptions.SslOnConnect, incoming.SocketOptions.GetSecureSocketOptions());
        }
    }
}
